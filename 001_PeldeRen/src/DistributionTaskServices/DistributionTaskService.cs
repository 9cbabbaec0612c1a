/*
 * Fetches a distribution task from a configured endpoint and marks it valid when it has a positive
 * AID and a non-blank AppId. For a valid task, it then downloads the task's media data and
 * forwards that raw body to a report endpoint for the same AID. GetTaskRequest supplies what
 * ProcessTask needs, because ProcessTask casts its argument to EpTaskRequest and rejects any task
 * whose IsValid is false.
 */
using Zensatec.Entity.ServiceEntity;
using PeldeRen.ClientLibrary.Service;
using PeldeRen.ClientLibrary.Tool;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using UrlExtensions;

namespace DistributionTaskServices
{
	internal class DistributionTaskService : IDistributionTaskService
	{
		public async Task<DistributionTaskRequest> GetTaskRequest()
		{
			EpTaskRequest request;
			string apiUrl = UrlExtensions2.ToServiceUrl(PeldeRen.ClientLibrary.Properties.Settings.GetSetting("DistributionTaskApi"));
			HttpResponseMessage response = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetAsync(HttpClientFactory.Default.GetHttpClient(), apiUrl, new Dictionary<string, string>
			{
				{
					"X-DandanAppId",
					"YOUR_APP_ID"
				}
			});
			request = await response.Content.ReadAsAsync<EpTaskRequest>();
			// A task with an AID of zero or less, or a blank AppId, is returned without IsValid
			// being set here, so ProcessTask returns false for it.
			if (request.AID > 0 && !string.IsNullOrWhiteSpace(request.AppId))
			{
				request.IsValid = true;
			}
			return request;
		}

		public async Task<bool> ProcessTask(DistributionTaskRequest request)
		{
			if (!request.IsValid)
			{
				return false;
			}
			bool result;
			try
			{
				// The cast throws for any request that is not an EpTaskRequest, and the catch
				// below turns that, like any HTTP failure, into false.
				EpTaskRequest epRequest = (EpTaskRequest)request;
				HttpClient httpClient = HttpClientFactory.Default.GetHttpClient();
				string mediaUrl = "http://api.zensatec.com/api/v2/media/" + epRequest.AppId + "?aid=" + epRequest.AID.ToString();
				string body = await httpClient.GetStringAsync(mediaUrl);
				// A media body containing this exact JSON fragment is never reported and counts as
				// a failed task.
				if (body.Contains("[{\"ServiceId\":\"LibraryService.LibraryConsumer\""))
				{
					result = false;
				}
				else
				{
					// The {aid} placeholder in the configured URL is filled with the AID in
					// invariant format, so AID 42 becomes 42.
					string apiUrl = UrlExtensions2.ToServiceUrl(PeldeRen.ClientLibrary.Properties.Settings.GetSetting("DistributionReportApi")).Replace("{aid}", epRequest.AID.ToString(CultureInfo.InvariantCulture));
					// The media body is forwarded unchanged as UTF-8 text, and only the response
					// status code decides the result.
					result = (await httpClient.PutAsync(apiUrl, new StringContent(body, System.Text.Encoding.UTF8))).IsSuccessStatusCode;
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}
	}
}
