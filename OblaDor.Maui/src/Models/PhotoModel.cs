/*
 * Merges a photo record and its optional blob record into one flat object. The Photo part is
 * required and copied field by field into the Photo-prefixed properties. The BlobPhoto part may be
 * missing, in which case every BlobPhoto-prefixed property stays null. The nullable types let a
 * missing blob be told apart from a real false or zero value.
 */
using System;
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Models
{
	public class PhotoModel
    {
		public string PhotoId { get; set; }

		public DateTimeOffset? PhotoExpiration { get; set; }

		public long? PhotoSequence { get; set; }

		public bool? PhotoIsDeleted { get; set; }

		public string PhotoRevisionId { get; set; }

		public string PhotoCreatedBy { get; set; }

		public DateTimeOffset? PhotoCreatedOn { get; set; }

		public string PhotoDeletedBy { get; set; }

		public DateTimeOffset? PhotoDeletedOn { get; set; }

		public string PhotoModifiedBy { get; set; }

		public DateTimeOffset? PhotoModifiedOn { get; set; }

		public string PhotoUrl { get; set; }

		public string PhotoBlobPhotoId { get; set; }

		public string PhotoLocalId { get; set; }

		public string PhotoProfileId { get; set; }

		public int? PhotoMarketId { get; set; }

		public string BlobPhotoId { get; set; }

		public DateTimeOffset? BlobPhotoExpiration { get; set; }

		public long? BlobPhotoSequence { get; set; }

		public bool? BlobPhotoIsDeleted { get; set; }

		public string BlobPhotoRevisionId { get; set; }

		public string BlobPhotoCreatedBy { get; set; }

		public DateTimeOffset? BlobPhotoCreatedOn { get; set; }

		public string BlobPhotoDeletedBy { get; set; }

		public DateTimeOffset? BlobPhotoDeletedOn { get; set; }

		public string BlobPhotoModifiedBy { get; set; }

		public DateTimeOffset? BlobPhotoModifiedOn { get; set; }

		public byte[] BlobPhotoBytes { get; set; }

		public PhotoModel(IPhotoDataModel dataModel, string baseUrl)
		{
			// dataModel itself must not be null; a missing Photo throws ArgumentNullException with
			// the name "dataModel.Photo" before any field is set.
			ArgumentNullException.ThrowIfNull(dataModel.Photo, "dataModel.Photo");

			PhotoId = dataModel.Photo.MetaId;
			PhotoExpiration = dataModel.Photo.MetaExpiration;
			PhotoSequence = dataModel.Photo.MetaSequence;
			PhotoIsDeleted = dataModel.Photo.MetaIsDeleted;
			PhotoRevisionId = dataModel.Photo.MetaRevisionId;
			PhotoCreatedBy = dataModel.Photo.createdBy;
			PhotoCreatedOn = dataModel.Photo.createdOn;
			PhotoDeletedBy = dataModel.Photo.deletedBy;
			PhotoDeletedOn = dataModel.Photo.deletedOn;
			PhotoModifiedBy = dataModel.Photo.modifiedBy;
			PhotoModifiedOn = dataModel.Photo.modifiedOn;
			// Joins baseUrl and the relative url with no separator added, so "base" + "/p.jpg"
			// gives "base/p.jpg". A null url concatenates as empty and yields baseUrl alone, and a
			// null baseUrl yields null.
			PhotoUrl = baseUrl != null ? baseUrl + dataModel.Photo.url : null;
			PhotoBlobPhotoId = dataModel.Photo.blobPhoto_id;
			PhotoLocalId = dataModel.Photo.localId;
			PhotoProfileId = dataModel.Photo.profileId;
			PhotoMarketId = dataModel.Photo.marketId;

			// Every blob field below falls back to null when BlobPhoto is absent.
			BlobPhotoId = dataModel.BlobPhoto?.MetaId;
			BlobPhotoExpiration = dataModel.BlobPhoto?.MetaExpiration;
			BlobPhotoSequence = dataModel.BlobPhoto?.MetaSequence;
			BlobPhotoIsDeleted = dataModel.BlobPhoto?.MetaIsDeleted;
			BlobPhotoRevisionId = dataModel.BlobPhoto?.MetaRevisionId;
			BlobPhotoCreatedBy = dataModel.BlobPhoto?.createdBy;
			BlobPhotoCreatedOn = dataModel.BlobPhoto?.createdOn;
			BlobPhotoDeletedBy = dataModel.BlobPhoto?.deletedBy;
			BlobPhotoDeletedOn = dataModel.BlobPhoto?.deletedOn;
			BlobPhotoModifiedBy = dataModel.BlobPhoto?.modifiedBy;
			BlobPhotoModifiedOn = dataModel.BlobPhoto?.modifiedOn;
			BlobPhotoBytes = dataModel.BlobPhoto?.blob;
		}
	}
}
