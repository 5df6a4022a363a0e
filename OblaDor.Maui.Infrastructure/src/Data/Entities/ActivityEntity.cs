/*
 * Converts Activity data to and from Couchbase Lite key/value rows. Both Deserialize methods build
 * a new entity from the same five keys and differ only in the auditable helper that finishes it.
 * Serialize writes those keys back out.
 */
using System.Collections.Generic;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using OblaDor.Maui.Application.Enums;
using Extensions.CouchbaseLite.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using CouchbaseLiteModels = Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class ActivityEntity : Activity, CouchbaseLiteModels.IDataEntityReadWrite, IDataEntityReadWrite
{
	#region IDataDeserializable

	/// <summary>
	/// Implements the CouchbaseLiteModels interface. It returns a new instance and never fills this
	/// one, so any ActivityEntity can serve as the factory.
	/// </summary>
	public CouchbaseLiteModels.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
	{
		// A null row gives null, and the ?. below then returns null without calling the helper.
		var entity = row != null ?
			new ActivityEntity
			{
				activityType = row.GetDataEntityString("activityType"),
				activityType_id = row.GetDataEntityString("activityType_id"),
				marketPlanItem_id = row.GetDataEntityString("marketPlanItem_id"),
				marketId = row.GetDataEntityInt("marketId"),
				profileId = row.GetDataEntityString("profileId")
			} : default;

		return (entity as ActivityEntity)?.DeserializeAuditableProperties(row);
	}

	/// <summary>
	/// Explicit implementation for the application's IDataDeserializable, reached only through that
	/// interface; it ends with DeserializeAuditableEntityProperties instead.
	/// </summary>
	IDataDeserializable IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string, object>> row)
	{
		var entity = row != null ?
			new ActivityEntity
			{
				activityType = row.GetDataEntityString("activityType"),
				activityType_id = row.GetDataEntityString("activityType_id"),
				marketPlanItem_id = row.GetDataEntityString("marketPlanItem_id"),
				marketId = row.GetDataEntityInt("marketId"),
				profileId = row.GetDataEntityString("profileId")
			} : default;

		return (entity as ActivityEntity)?.DeserializeAuditableEntityProperties(row);
	}

	#endregion

	#region IDataSerializable

	public IDictionary<string, object> Serialize()
	{
		// Keys mirror the names both Deserialize methods read, so renaming one means changing all
		// three places.
		var result = new Dictionary<string, object>()
		{
			{ "activityType", activityType },
			{ "activityType_id", activityType_id },
			{ "marketPlanItem_id", marketPlanItem_id },
			{ "marketId", marketId },
			{ "profileId", profileId },
		};

		return result.SerializeAuditableProperties(this);
	}

	#endregion
}
