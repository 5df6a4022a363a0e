/*
 * Deserializable row pairing a Photo and a BlobPhoto, both non-nullable.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IBlobPhotoDataModel : IDataModelDeserializable
{
    Photo Photo { get; set; }
    BlobPhoto BlobPhoto { get; set; }
}
