/*
 * Models match results from namespaced Matches XML and adds helpers that classify results and
 * playback URIs. MatchResult equality rests on EpisodeId alone, so EmptyMatch (EpisodeId "-1")
 * equals any result with that id. IsEmptyMatch and IsNormalMatch rely on this, and GetAnimeId uses
 * both before dividing a numeric id.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot(ElementName = "Matches", Namespace = "http://schemas.datacontract.org/2004/07/CornService.Models")]
	public class MatchResponse
	{
		[XmlElement("Match")]
		public MatchResult[] Matches { get; set; }
	}

	public class MatchResult : IEquatable<MatchResult>
	{
		/// <summary>
		/// 表示空匹配项
		/// </summary>
		public static readonly MatchResult EmptyMatch = new MatchResult()
		{
			EpisodeId = "-1",
			AnimeTitle = "",
			EpisodeTitle = "",
			Shift = 0
		};

		[XmlAttribute]
		public string EpisodeId { get; set; }

		[XmlAttribute]
		public string AnimeTitle { get; set; }

		[XmlAttribute]
		public string EpisodeTitle { get; set; }

		[XmlAttribute]
		public int Type { get; set; }

		[XmlAttribute]
		public double Shift { get; set; }

		[XmlIgnore]
		[JsonIgnore]
		public string Token { get; set; }

		/// <summary>
		/// Compares EpisodeId only, using ordinal comparison; titles, Type, Shift and Token are
		/// ignored.
		/// </summary>
		public bool Equals(MatchResult other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return string.Equals(EpisodeId, other.EpisodeId);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((MatchResult)obj);
		}

		/// <summary>
		/// Hashes EpisodeId only, which keeps equal results in the same hash bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return EpisodeId.GetHashCode();
		}

		/// <summary>
		/// Static object.Equals returns true for two nulls and false for one null before it calls
		/// the override.
		/// </summary>
		public static bool operator ==(MatchResult left, MatchResult right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MatchResult left, MatchResult right)
		{
			return !Equals(left, right);
		}
	}

	public static class MatchResultExtensions
	{
		/// <summary>
		/// EpisodeId "-1" also parses as a long, so the empty check must come first; an id such as
		/// "123450001" passes.
		/// </summary>
		public static bool IsNormalMatch(this MatchResult matchResult)
		{
			if (matchResult == null || matchResult.IsEmptyMatch())
			{
				return false;
			}

			long id;
			return long.TryParse(matchResult.EpisodeId, out id);
		}

		public static bool IsEmptyMatch(this MatchResult matchResult)
		{
			return matchResult == MatchResult.EmptyMatch;
		}

		/// <summary>
		/// Uses integer division by 10000, so EpisodeId "123450001" gives 12345. A null, empty or
		/// non-numeric result gives 0.
		/// </summary>
		public static int GetAnimeId(this MatchResult matchResult)
		{
			if (!matchResult.IsNormalMatch() || matchResult.IsEmptyMatch())
			{
				return 0;
			}
			else
			{
				return int.Parse(matchResult.EpisodeId) / 10000;
			}
		}

		public static bool IsBigScreenUri(this Uri uri)
		{
			if (uri == null)
			{
				return false;
			}

			return uri.ToString().Equals("ddplay:blank", StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsLocalVideoServer(this Uri uri)
		{
			if (uri == null)
			{
				return false;
			}

			return uri.ToString().StartsWith("http://localhost:", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// A null URI becomes empty text and returns false; otherwise a match on any of the six
		/// case-insensitive scheme prefixes returns true.
		/// </summary>
		public static bool IsNetFile(this Uri uri)
		{
			string str = uri?.ToString() ?? string.Empty;

			// ReSharper disable once StringLiteralTypo
			return str.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) ||
			       str.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase) ||
			       str.StartsWith("ftp:", StringComparison.InvariantCultureIgnoreCase) ||
			       str.StartsWith("rtsp:", StringComparison.InvariantCultureIgnoreCase) ||
			       str.StartsWith("rtmp:", StringComparison.InvariantCultureIgnoreCase) ||
			       str.StartsWith("mms:", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
