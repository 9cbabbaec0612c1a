/*
 * Downloads an XML filter definition from the configured endpoint, deserializes it, and returns
 * its FilterItems in a new list. Nothing is caught, so network and XML errors reach the caller.
 */
using Zensatec.Entity;
using Zensatec.Entity.ServiceEntity;
using PeldeRen.ClientLibrary.Service;
using PeldeRen.ClientLibrary.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using UrlExtensions;

namespace FilterServices
{
	internal class FilterService : IFilterService
	{
		public async Task<List<FilterItem>> GetFilterItems()
		{
			List<FilterItem> items;
			string apiUrl = UrlExtensions2.ToServiceUrl(PeldeRen.ClientLibrary.Properties.Settings.GetSetting("FilterDefinationApi"));
			Stream stream = await HttpClientFactory.Default.GetHttpClient().GetStreamAsync(apiUrl);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(FilterDefination));
			items = new List<FilterItem>();
			// Disposing the reader also closes the downloaded response stream.
			using (StreamReader streamReader = new StreamReader(stream))
			{
				FilterDefination defination = (FilterDefination)xmlSerializer.Deserialize(streamReader);
				// AddRange throws if the deserialized FilterItems is null.
				items.AddRange(defination.FilterItems);
			}
			return items;
		}
	}
}
