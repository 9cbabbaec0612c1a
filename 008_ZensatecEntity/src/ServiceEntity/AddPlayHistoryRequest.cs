/*
 * Carries a play-history addition request. When a JSON payload leaves out AddToFavorite, Json.NET
 * fills it with true instead of false.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Zensatec.Entity.ServiceEntity
{
	public class AddPlayHistoryRequest
	{
		public int UserId { get; set; }

		public int Token { get; set; }

		public long EpisodeId { get; set; }

		[DefaultValue(true)]
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public bool AddToFavorite { get; set; }
	}
}
