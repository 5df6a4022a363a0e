/*
 * Reads brand data from Couchbase Lite key/value rows. The entity is read-only, so there is no
 * Serialize, only two Deserialize implementations. Both build the same eight fields and differ
 * only in the closing auditable helper.
 */
using System.Collections.Generic;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Extensions.CouchbaseLite.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using CouchbaseLiteModels = Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class BrandEntity : Brand, CouchbaseLiteModels.IDataEntityReadOnly, IDataEntityReadOnly
{
	#region IDataDeserializable

	/// <summary>
	/// Returns a new BrandEntity and never touches this one; a null row yields null because the ?.
	/// skips the helper call.
	/// </summary>
	public CouchbaseLiteModels.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
	{
		var entity = row != null ?
			new BrandEntity
			{
				categories = row.ParseStringArray("categories"),
				exhibitor_id = row.GetDataEntityString("exhibitor_id"),
				externalBrandId = row.GetDataEntityInt("externalBrandId"),
				isExhibitorBrand = row.GetDataEntityBoolean("isExhibitorBrand"),
				logo = row.GetDataEntityString("logo"),
				marketId = row.GetDataEntityInt("marketId"),
				name = row.GetDataEntityString("name"),
				newToMarket = row.GetDataEntityBoolean("newToMarket"),

			} : default;

		return (entity as BrandEntity)?.DeserializeAuditableProperties(row);
	}

	/// <summary>
	/// Explicit implementation for the application's IDataDeserializable, used only when called
	/// through that interface; it finishes with DeserializeAuditableEntityProperties.
	/// </summary>
	IDataDeserializable IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>> row)
	{
		var entity = row != null ?
			new BrandEntity
			{
				categories = row.ParseStringArray("categories"),
				exhibitor_id = row.GetDataEntityString("exhibitor_id"),
				externalBrandId = row.GetDataEntityInt("externalBrandId"),
				isExhibitorBrand = row.GetDataEntityBoolean("isExhibitorBrand"),
				logo = row.GetDataEntityString("logo"),
				marketId = row.GetDataEntityInt("marketId"),
				name = row.GetDataEntityString("name"),
				newToMarket = row.GetDataEntityBoolean("newToMarket"),

			} : default;

		return (entity as BrandEntity)?.DeserializeAuditableEntityProperties(row);
	}

	#endregion
}
