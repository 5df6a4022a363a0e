/*
 * Converts photo blob data to and from Couchbase Lite key/value rows. The two Deserialize
 * implementations differ only in the closing auditable helper, and Serialize stores the image
 * bytes as a Couchbase Lite Blob.
 */
using System.Collections.Generic;
using Couchbase.Lite;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using CouchbaseLiteModels = Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class BlobPhotoEntity : BlobPhoto, CouchbaseLiteModels.IDataEntityReadWrite, IDataEntityReadWrite
{
	public BlobPhotoEntity() { }

	/// <summary>
	/// Passes an existing BlobPhoto to the base constructor so a plain model can be wrapped for
	/// storage.
	/// </summary>
	public BlobPhotoEntity(BlobPhoto blobPhoto) : base(blobPhoto) { }

	#region IDataDeserializable

	public CouchbaseLiteModels.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
	{
		var entity = row != null ?
			new BlobPhotoEntity
			{
				blob = row.GetDataEntityBlob("blob"),
				photo_id = row.GetDataEntityString("photo_id"),
				token = row.GetDataEntityString("token"),
			} : default;

		return (entity as BlobPhotoEntity)?.DeserializeAuditableProperties(row);
	}

	IDataDeserializable IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>> row)
	{
		var entity = row != null ?
			new BlobPhotoEntity
			{
				blob = row.GetDataEntityBlob("blob"),
				photo_id = row.GetDataEntityString("photo_id"),
				token = row.GetDataEntityString("token"),
			} : default;

		return (entity as BlobPhotoEntity)?.DeserializeAuditableEntityProperties(row);
	}

	#endregion

	#region IDataSerializable

	public IDictionary<string, object> Serialize()
	{
		var result = new Dictionary<string, object>()
		{
			{ "photo_id", photo_id },
			{ "token", token }
		};

		// When blob is null the "blob" key is left out entirely, so the dictionary holds only
		// photo_id, token and whatever SerializeAuditableProperties adds.
		if (blob != null)
		{
			// The content type is fixed to image/jpeg, whatever the bytes hold.
			result.Add("blob", new Blob("image/jpeg", blob));
		}

		result.SerializeAuditableProperties(this);

		// Returns the same dictionary that was handed to SerializeAuditableProperties above.
		return result;
	}

	#endregion
}
