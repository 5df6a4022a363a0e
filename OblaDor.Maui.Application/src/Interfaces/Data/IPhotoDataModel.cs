/*
 * Deserializable row pairing a Photo and a BlobPhoto, with the same shape as IBlobPhotoDataModel.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IPhotoDataModel : IDataModelDeserializable
{
    Photo Photo { get; set; }
    BlobPhoto BlobPhoto { get; set; }
}
