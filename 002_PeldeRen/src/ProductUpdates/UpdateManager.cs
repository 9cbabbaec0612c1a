/*
 * Checks a remote update service for a newer product version, downloads the files that differ into
 * a temporary directory, and packs them into one zip package to be applied later.
 * RefreshProductUpdateStatus must run first: it sets pendingUpdate and moves Status to
 * WaitForDownloading, the only state from which ExecuteUpdate proceeds. Every state change goes
 * through the Status setter, which raises StatusChanged with the old status, the new status and
 * the pending version. Whether the package file exists decides, across runs, whether an update
 * counts as Installed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Account.Startup;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Ionic.Zip;
using PeldeRen.ClientLibrary.Service;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.Injection;
using Torlatro.Log;

namespace ProductUpdates
{
	internal partial class UpdateManager : GeneralInjected, IUpdateManager
	{
		/// <summary>
		/// Set only when a newer version is found. ExecuteUpdate reads its file list, and the
		/// Status setter passes on its version, which is null until then.
		/// </summary>
		private ProductUpdateResult pendingUpdate;

		private ProductUpdateStatus status;

		private string appDirectory;

		private string updateTempDirectory;

		private string updatePackagePath;

		private readonly HttpClient httpClient;

		public UpdateManager()
		{
			Bootstrapper2.Warmup();
			this.Inject();
			Status = ProductUpdateStatus.Idle;
			// Local files are compared against the directory of the executing assembly, while the
			// temp and package paths sit under the current working directory, so the two roots may
			// differ.
			appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			updateTempDirectory = Path.Combine(Environment.CurrentDirectory, LookupString(6864), LookupString(49970));
			updatePackagePath = Path.Combine(Environment.CurrentDirectory, LookupString(6864), LookupString(11000));
			// Created up front so download paths can be combined under it. ExecuteUpdate deletes
			// it after packing, and DownloadFileAsync recreates each file's subfolders.
			Directory.CreateDirectory(updateTempDirectory);
			httpClient = HttpClientFactory.Default.GetHttpClient();
		}

		public ProductUpdateStatus Status
		{
			get
			{
				return status;
			}
			private set
			{
				// StatusChanged is raised on every assignment, even when the new value equals the
				// old one.
				ProductUpdateStatus oldValue = status;
				status = value;
				OnStatusChanged(new ProductUpdateStatusChangedEventArgs(oldValue, status, pendingUpdate?.NewVersion));
			}
		}

		public event EventHandler<ProductUpdateStatusChangedEventArgs> StatusChanged;

		protected virtual void OnStatusChanged(ProductUpdateStatusChangedEventArgs e)
		{
			StatusChanged?.Invoke(this, e);
		}

		public async Task RefreshProductUpdateStatus()
		{
			if (PeldeRen.Client.PackageIdentity.IsUwp)
			{
				return;
			}
			// Returns while a check or update is under way. Once Installed is reached, this method
			// changes nothing more on the same instance.
			if (Status == ProductUpdateStatus.Checking || Status == ProductUpdateStatus.Downloading || Status == ProductUpdateStatus.Installing || Status == ProductUpdateStatus.Installed)
			{
				return;
			}
			// A package left from an earlier run counts as installed without asking the service.
			if (File.Exists(updatePackagePath))
			{
				Status = ProductUpdateStatus.Installed;
				return;
			}
			// Any channel value other than 0 selects Beta.
			UpdateChannel updateChannel = (GlobalConfig.Connection.Config.UpdateChannel == 0) ? UpdateChannel.Stable : UpdateChannel.Beta;
			Logger.Info(LookupString(90822) + updateChannel);
			Status = ProductUpdateStatus.Checking;

			ProductUpdateResult result;
			try
			{
				result = await ServiceFactory.UpdateService.CheckProductUpdate(updateChannel);
			}
			catch (Exception exception)
			{
				Logger.Warning(exception, LookupString(90880), LookupString(90936), 72);
				Status = ProductUpdateStatus.UpdateFailed;
				return;
			}
			// The update service answers null when the check fails.
			if (result == null)
			{
				Status = ProductUpdateStatus.UpdateFailed;
				return;
			}

			Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			Version newVersion;
			if (!Version.TryParse(result.NewVersion, out newVersion))
			{
				Status = ProductUpdateStatus.UpdateFailed;
				return;
			}
			Logger.Info(string.Concat(LookupString(91128), currentVersion?.ToString(), LookupString(91170), newVersion?.ToString()));
			if (currentVersion < newVersion)
			{
				pendingUpdate = result;
				Status = ProductUpdateStatus.WaitForDownloading;
			}
			else
			{
				Status = ProductUpdateStatus.NoUpdate;
			}
		}

		public async Task ExecuteUpdate()
		{
			if (Status != ProductUpdateStatus.WaitForDownloading)
			{
				return;
			}
			Status = ProductUpdateStatus.Downloading;
			// A null file list is treated as empty, so such an update goes straight to packing.
			List<UpdateFileInfo> files = pendingUpdate.Files?.ToList() ?? new List<UpdateFileInfo>();
			bool succeeded = true;

			foreach (UpdateFileInfo file in files)
			{
				// An entry whose relative path resolves outside the temp directory is never
				// downloaded and fails the whole update. The loop still goes on to the remaining
				// files.
				if (!IsInsideDirectory(updateTempDirectory, Path.Combine(updateTempDirectory, file.Path)))
				{
					Logger.Info(LookupString(91274) + file.Url);
					succeeded = false;
					continue;
				}
				string localPath = Path.Combine(appDirectory, file.Path);
				// A file already present with matching size and hash, either in the app directory
				// or from an earlier download in the temp directory, is skipped, so an interrupted
				// run resumes where it stopped.
				if (VerifyFile(localPath, file.Md5, file.Size))
				{
					continue;
				}
				string tempPath = Path.Combine(updateTempDirectory, file.Path);
				if (VerifyFile(tempPath, file.Md5, file.Size))
				{
					continue;
				}
				Logger.Info(string.Concat(new string[] { LookupString(91214), file.Url, LookupString(49106), tempPath, LookupString(91252), file.Md5 }));
				if (!await DownloadFileAsync(file.Url, file.GzUrl, tempPath, file.Md5))
				{
					Logger.Info(LookupString(91274) + file.Url);
					// A failed file marks the update failed, but the loop continues, so the other
					// files still reach the temp directory for a later attempt.
					succeeded = false;
				}
			}

			if (succeeded)
			{
				Logger.Info(LookupString(91324));
				Status = ProductUpdateStatus.Installing;
				using (Ionic.Zip.ZipFile zipFile = new Ionic.Zip.ZipFile())
				{
					// Only the temp directory's contents are packed, so files skipped as unchanged
					// are not in the package.
					zipFile.AddDirectory(updateTempDirectory);
					zipFile.Save(updatePackagePath);
				}
				if (!Directory.Exists(LookupString(10948)))
				{
					Directory.CreateDirectory(LookupString(10948));
				}
				foreach (string sourceFile in Directory.GetFiles(LookupString(91392)))
				{
					File.Copy(sourceFile, Path.Combine(LookupString(10948), Path.GetFileName(sourceFile)), true);
				}
				// After the temp directory is removed, the package file is the only record left,
				// and RefreshProductUpdateStatus treats it as Installed.
				Directory.Delete(updateTempDirectory, true);
				Status = ProductUpdateStatus.Installed;
				Logger.Info(LookupString(91410));
			}
			else
			{
				Status = ProductUpdateStatus.UpdateFailed;
			}
		}

		private async Task<bool> DownloadFileAsync(string url, string gzUrl, string tempFile, string md5)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(tempFile));
			bool downloaded = false;
			// The compressed URL is tried first, and any failure falls back to the plain URL.
			// FileMode.Create truncates whatever the failed attempt wrote.
			if (!string.IsNullOrWhiteSpace(gzUrl))
			{
				try
				{
					using (Stream stream = await httpClient.GetStreamAsync(gzUrl))
					using (FileStream fileStream = new FileStream(tempFile, FileMode.Create))
					using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress))
					{
						await gzipStream.CopyToAsync(fileStream);
					}
					downloaded = true;
				}
				catch (Exception exception)
				{
					Logger.Warning(exception, LookupString(91458), LookupString(90936), 178);
				}
			}

			if (!downloaded)
			{
				try
				{
					using (Stream stream = await httpClient.GetStreamAsync(url))
					using (FileStream fileStream = new FileStream(tempFile, FileMode.Create))
					{
						await stream.CopyToAsync(fileStream);
					}
				}
				catch (Exception exception)
				{
					Logger.Warning(exception, LookupString(91458), LookupString(90936), 197);
					return false;
				}
			}

			// The file's own length is passed as the size, so only the MD5 comparison decides the
			// result here.
			if (!VerifyFile(tempFile, md5, new FileInfo(tempFile).Length))
			{
				File.Delete(tempFile);
				return false;
			}
			return true;
		}

		private bool VerifyFile(string path, string md5, long size)
		{
			if (!File.Exists(path))
			{
				return false;
			}
			// The length is checked before hashing, so files of the wrong size are rejected
			// without being read.
			if (new FileInfo(path).Length != size)
			{
				return false;
			}
			using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				byte[] hash = new MD5CryptoServiceProvider().ComputeHash(fileStream);
				StringBuilder stringBuilder = new StringBuilder();
				foreach (byte b in hash)
				{
					// Each hash byte is formatted with a resource-supplied format string. The
					// comparison below ignores case.
					stringBuilder.Append(b.ToString(LookupString(49994)));
				}
				return stringBuilder.ToString().Equals(md5, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		private static bool IsInsideDirectory(string baseDirectory, string path)
		{
			// The separator appended to the trimmed base keeps a sibling such as "tmp2" from
			// matching base "tmp". For example, base C:\a\tmp becomes C:\a\tmp\, and "..\x"
			// resolves to C:\a\x, which fails the check.
			string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Every log message and path fragment in this class is resolved by numeric id through this
		/// method.
		/// </summary>
		private static string LookupString(int id)
		{
			return Resources2.StringResources.GetString(id);
		}
	}
}
