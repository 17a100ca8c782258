/*
 * Answers the server's API requests, each as an overload of Any picked by the request type:
 * storage test, licence lookup, login, a per-collection database check, version, restart, upgrade
 * and diagnostics. Most handlers build a result, check the API key against the kinds allowed for
 * that call, get a helper from the service locator, fill the result, and turn any exception into
 * UnexpectedError. The database check may start a background migration or a soundtrack refresh and
 * reports their progress through tasks made by ITaskManager. Restart and diagnostics share the
 * global configuration's port, and several handlers branch on the controller's runtime type.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Analyse;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.BusinessLayer.Collections;
using Renvetec.BusinessLayer.RecurringTasks;
using Renvetec.BusinessLayer.Soundtracks;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.BusinessLayer.Versioning;
using Renvetec.BusinessLayer.RenvetecNAS;
using Renvetec.Common;
using Renvetec.Common.Cloud;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Configuration;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Security.Licence;
using ConfigurationManager = Renvetec.BusinessLayer.Configuration.ConfigurationManager;

namespace Renvetec.Api
{
	public partial class RenvetecService : Service, IRenvetecService
	{
		/// <summary>
		/// Only an admin key may run this. The cloud helper writes its findings into the result
		/// passed to it, and if anything throws, the full exception text goes back to the caller in
		/// Exception.
		/// </summary>
		public TestStorageResult Any(TestStorageRequest testStorageRequest)
		{
			var testStorageResult = new TestStorageResult();

			try
			{
				// Any code other than Success is returned as it is, so the caller sees why the key
				// was refused.
				testStorageResult.ErrorCode  = ApiKeyHelper.CheckApiKey(testStorageRequest.ApiKey, ApiKeys.Admin);
				if (testStorageResult.ErrorCode != ErrorCode.Success)
					return testStorageResult;

				var cloudServiceHelper = ServiceLocator.Current.GetInstance<ICloudServiceHelper>();
				cloudServiceHelper.TestStorage(testStorageResult);

				return testStorageResult;
			}
			catch (Exception ex)
			{
				testStorageResult.Exception = ex.ToString();
				testStorageResult.ErrorCode = (ErrorCode.UnexpectedError);
				return testStorageResult;
			}
		}

		#region License

		/// <summary>
		/// Local and cloud server keys may ask for a licence. On success, the helper's result
		/// replaces the local object. If that call throws, the empty local result is returned with
		/// UnexpectedError.
		/// </summary>
		public async Task<LicenceResult> Any(LicenceRequest licenceRequest)
		{
			var licenceResult = new LicenceResult();

			try
			{
				licenceResult.ErrorCode = ApiKeyHelper.CheckApiKey(licenceRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.CloudServer);
				if (licenceResult.ErrorCode != ErrorCode.Success)
					return licenceResult;

				var securityHelper = ServiceLocator.Current.GetInstance<ISecurityHelper>();
				licenceResult = await securityHelper.GetLicenceAsync(licenceRequest);
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unable to get licence", ex);

				licenceResult.ErrorCode = ErrorCode.UnexpectedError;
			}

			return licenceResult;
		}

		#endregion

		#region Authentication

		/// <summary>
		/// Login runs these steps in order: key check, required fields, credential check (with a
		/// demo fallback), cloud key check, licence and products, collection list, then
		/// registration with the NAS helper. An error at any step stops the rest.
		/// </summary>
		public async Task<AuthResult> Any(AuthRequest authRequest)
		{
			var auth = new AuthResult();

			try
			{
				auth.ErrorCode = ApiKeyHelper.CheckThirdPartiesAnd(authRequest.ApiKey, ApiKeys.Unity);
				if (auth.ErrorCode != ErrorCode.Success)
					return auth;

				if (string.IsNullOrWhiteSpace(authRequest.Email) || string.IsNullOrWhiteSpace(authRequest.Password))
				{
					auth.ErrorCode = ErrorCode.UserOrPasswordMandatory;
					return auth;
				}

				// Lowercasing comes before the credential check and the demo comparison, so an
				// address typed in mixed case still matches the lowercase demo literal below.
				authRequest.Email = authRequest.Email.ToLowerInvariant();
				// A caller-supplied IP is kept. Otherwise the listener's remote address is used,
				// and the IP stays null if that lookup fails.
				if (authRequest.IP == null)
					authRequest.IP = GetClientIP();

				var securityHelper = ServiceLocator.Current.GetInstance<ISecurityHelper>();
				auth = await securityHelper.Auth(authRequest);
				// Failed credentials are not always final. For the demo address with a password
				// that parses as a Guid, the password string itself becomes the id of a demo
				// collection, and its result replaces the error.
				if (auth.ErrorCode != ErrorCode.Success)
				{
					Guid fakeCollectionId;
					if (authRequest.Email == "demo@demo-collection.example" && Guid.TryParse(authRequest.Password, out fakeCollectionId))
					{
						return CreateFakeDb(authRequest.Password);
					}
				
					return auth;
				}

				// A successful login with an empty key cannot be tied to a cloud account, so the
				// client is told cloud authentication is required.
				if (auth.Key == Guid.Empty)
				{
					auth.ErrorCode = ErrorCode.AuthenticationCloudRequired;
					return auth;
				}

				// User-level logging is tagged with the key from here on, so later log lines from
				// this call carry it.
				LogHelper.SetUserVariableNlog(auth.Key.ToString());

				try
				{
					// If the licence fails, this inner catch returns UnexpectedError, but the Key
					// and other fields that Auth filled stay in the result.
					var licenceManager = await GetLicenceAsync(auth.Key, authRequest.Email);
					if (!licenceManager.IsLicenced)
					{
						throw new Exception("Unable to load the user licence.");
					}
					auth.Products = licenceManager.GetProducts();
				}
				catch (Exception ex)
				{
					var log = ServiceLocator.Current.GetInstance<ILog>();
					log.Error("Unexpected Error", ex);

					auth.ErrorCode = ErrorCode.UnexpectedError;

					return auth;
				}

				var collectionHelper = ServiceLocator.Current.GetInstance<ICollectionManager>();
				auth.CollectionInfos = collectionHelper.GetCollections(auth.Key);

				// Registration with the NAS helper happens only after the licence and collection
				// steps have both succeeded.
				RenvetecNASHelper.RegisterForUser(auth.Key);
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);

				auth.ErrorCode = ErrorCode.UnexpectedError;
			}

			return auth;
		}

		/// <summary>
		/// Any failure, including a request that is not an HttpListenerRequest, is logged and
		/// yields null.
		/// </summary>
		string GetClientIP()
		{
			try
			{
				var request = base.Request.OriginalRequest as HttpListenerRequest;

				var ip = request.RemoteEndPoint.Address.ToString();
				return ip;
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);
				return null;
			}
		}

		/// <summary>
		/// Every demo login shares one fixed user key. One source collection database is prepared
		/// once, and each demo collection id gets its own copy of it.
		/// </summary>
		AuthResult CreateFakeDb(string fakeCollectionId)
		{
			var auth = new AuthResult();
			auth.ErrorCode = ErrorCode.Success;
			auth.Key = Guid.Parse("cbee3eb9-7972-4e57-952f-79339fa5141d");

			var sourceCollectionId = "5692d381-558e-4c7d-a2f7-e9f4c4a7cd05";

			var pathsSource = new UserPaths(auth.Key, sourceCollectionId);
			var pathsFake = new UserPaths(auth.Key, fakeCollectionId);

			// When the source database is missing, the collection manager adds and then removes a
			// collection under the demo id. If the file still does not exist, a repository is
			// opened on the source paths and Entities is read, which is the only work done inside
			// that block.
			if (!File.Exists(pathsSource.DatabasePath))
			{
				// Creation du fake collection
				var collectionManager = ServiceLocator.Current.GetInstance<ICollectionManager>();
				collectionManager.AddCollection(auth.Key, fakeCollectionId, "Fake");
				collectionManager.Remove(auth.Key, fakeCollectionId);

				if (!File.Exists(pathsSource.DatabasePath))
				{
					using (var repository = new Repository(pathsSource))
					{
						var entities = repository.Entities;
					}
				}
			}

			// The copy is made only when the demo database is absent, so later logins with the
			// same id reuse the earlier copy and any changes made to it.
			if (!File.Exists(pathsFake.DatabasePath))
			{
				if (!Directory.Exists(pathsFake.CollectionPath))
					Directory.CreateDirectory(pathsFake.CollectionPath);

				File.Copy(pathsSource.DatabasePath, pathsFake.DatabasePath, true);
			}

			// The login reply lists only the demo collection, under the alias Demo.
			auth.CollectionInfos = new[]
			{
				new CollectionInfo
				{
					Alias = "Demo",
					Collection = fakeCollectionId
				}
			};

			return auth;
		}

		#endregion
		
		#region CheckDatabse

		/// <summary>
		/// The checks run in a fixed order. A cloud migration task or a base migration task blocks
		/// everything else. Then the database is opened, the email stored in it is synced, the PIN
		/// is checked (unless ForceMigration is set), versions are compared, and finally
		/// credentials are tested or a migration is started.
		/// </summary>
		public CheckDatabaseResult Any(CheckDatabaseRequest checkDatabaseRequest)
		{
			var result = new CheckDatabaseResult();
			LogHelper.SetUserVariableNlog(checkDatabaseRequest.AuthKey.ToString());
			LogHelper.SetCollectionVariableNlog(checkDatabaseRequest.Collection);

			try
			{
				var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();

				// A pending MigrationCloud task is checked first, so it takes priority over a
				// pending MigrationBase task.
				var cloudTask = taskManager.GetTasks(checkDatabaseRequest.AuthKey ,checkDatabaseRequest.Collection).Where(a => a.Type == "MigrationCloud").FirstOrDefault();
				if (cloudTask != null)
				{
					result.ErrorCode = ErrorCode.CloudSynching;
					return result;
				}

				// A MigrationBase task that is still running gets the same code as a migration
				// just started, so the client keeps waiting instead of starting a second one.
				var baseTask = taskManager.GetTasks(checkDatabaseRequest.AuthKey, checkDatabaseRequest.Collection).Where(a => a.Type == "MigrationBase").FirstOrDefault();
				if (baseTask != null)
				{
					result.ErrorCode = ErrorCode.MigrationBaseRequired;
					return result;
				}

				var userPaths = new UserPaths(checkDatabaseRequest.AuthKey, checkDatabaseRequest.Collection);
				var expectedVersion = Repository.MigrationManager.GetExpectedDatabaseVersion();

				// The database is opened with lockedMigration false here, while StartMigration
				// opens it with true.
				using (var db = new Repository(userPaths, lockedMigration: false))
				{
					// The stored user email is written and saved only when it differs from the
					// request's email.
					if (checkDatabaseRequest.Email != db.SettingsRepository.GetDictValue(DatabaseParameters.UserEmail))
					{
						db.SettingsRepository.SetDictValue(DatabaseParameters.UserEmail , checkDatabaseRequest.Email);
						db.SaveChanges();
					}

					if (!checkDatabaseRequest.ForceMigration)
					{
						var pinCode = db.SettingsRepository.GetDictValue(DatabaseParameters.PinCode);
						if (!string.IsNullOrEmpty(pinCode))
						{
							result.ErrorCode = ErrorCode.PinCodeRequired;
							return result;
						}
					}

					// For example, a database at version 12 with 10 expected means the server is
					// older than the collection, so the collection's minimum client version is
					// returned. With 10 current and 12 expected, a migration starts. When the two
					// are equal, credentials are tested.
					var currentVersion = MigrationManager.GetDatabaseVersion(db);

					// Niveau version, le serveur est plus vieux que la collection
					if (currentVersion > expectedVersion)
					{
						result.ErrorCode = ErrorCode.MigrationRequiresYouToDoTheUpgradeMyFriendByYourSelfIAmToOld;
						result.MinimumClientVersion = db.SettingsRepository.GetDictValue(DatabaseParameters.MinimumClientVersion);
						return result;
					}

					if (expectedVersion > currentVersion)
					{
						// Start migration
						Task.Run(() => StartMigration(checkDatabaseRequest, taskManager, userPaths, currentVersion));
						// The migration runs without being awaited. Its progress lives in the
						// MigrationBase task, which the next check finds at the second task
						// lookup.
						result.ErrorCode = ErrorCode.MigrationBaseRequired;
					}
					else
						result = TestCredential(checkDatabaseRequest, result, userPaths, db);

					// The list of soundtracks to delete is cleared, so it is filled only on the
					// success path below.
					result.ListSoundtrackToDelete = null;

					if (result.ErrorCode == ErrorCode.Success)
					{
						// The soundtrack refresh runs on the thread pool and is waited on through
						// Result, so the reply can include the soundtrack ids that were deleted.
						// The list is null when the remote call fails.
						var taskListSoundTrackToDelete = Task.Run(() => StartCheckNewSoundtrack(checkDatabaseRequest, taskManager, db));
						if (taskListSoundTrackToDelete != null)
							result.ListSoundtrackToDelete = taskListSoundTrackToDelete.Result;
					}
				}

				return result;
			}
			catch (Exception ex)
			{
				// The error log is tagged with the user key and collection, and the caller gets
				// only UnexpectedError.
				LogFormater.LogMessage(LogType.Error, checkDatabaseRequest.AuthKey.ToString(), checkDatabaseRequest.Collection, ex, new System.Collections.Generic.List<string>() { "Erreur lors de CheckDatabaseRequest" });

				result.ErrorCode = ErrorCode.UnexpectedError;
				return result;
			}
		}

		/// <summary>
		/// The MigrationBase task exists for as long as this method runs. Its maximum is the number
		/// of migrations still needed, and the repository's progress callback copies each info text
		/// and step into it. The callback must be set before Entities is read, because that read is
		/// the only work done in the locked repository block.
		/// </summary>
		void StartMigration(CheckDatabaseRequest checkDatabaseRquest, ITaskManager taskManager, UserPaths userPaths, long currentVersion)
		{
			using (var task = taskManager.Create("MigrationBase", checkDatabaseRquest.AuthKey, checkDatabaseRquest.Collection))
			{
				task.MaxValue = Repository.MigrationManager.GetNumberMigrationNeeded(currentVersion);
				task.CurrentValue = 0;

				using (var db = new Repository(userPaths , lockedMigration: true))
				{
					db.OnProgess = (info, step) =>
					{
						task.Info = info;
						task.CurrentValue = step;
					};
					var entities = db.Entities;
				}
			}
		}

		/// <summary>
		/// Asks the remote service for soundtracks newer than the stored last-check ticks, applies
		/// each one to the collection, and returns the ids it deleted. The method returns null when
		/// the remote call fails or sends no list.
		/// </summary>
		async Task<string[]> StartCheckNewSoundtrack(CheckDatabaseRequest checkDatabaseRquest, ITaskManager taskManager, Repository repository)
		{
			using (var task = taskManager.Create("SoundtrackUpdate", checkDatabaseRquest.AuthKey, checkDatabaseRquest.Collection))
			{
				// PreventNotification is set on this task.
				task.PreventNotification = true;

				var lastCheck = repository.SettingsRepository.GetDictValue(DatabaseParameters.LastSoundtrackCheckUtcTicks);
				var listNewSoundtrackRequest = new GetNewSoundtracksForUserRequest { ApiKey = checkDatabaseRquest.ApiKey, AuthKey = checkDatabaseRquest.AuthKey, LimitDateInTicks = lastCheck };

				var client = new RenvetecClient();
				var listNewSoundtrack = await client.GetNewSoundtrackForUser(listNewSoundtrackRequest);
				// The method returns before the timestamp is touched, so a failed call leaves the
				// last-check date unchanged and the next check asks for the same range again.
				if (listNewSoundtrack == null || listNewSoundtrack.ErrorCode != ErrorCode.Success)
					return null;


				// Si pas un seul ok alors pas de mise a jour de la date de check
				repository.SettingsRepository.SetDictValue(DatabaseParameters.LastSoundtrackCheckUtcTicks, DateTime.UtcNow.Ticks);

				if (listNewSoundtrack.ListNewSoundtrack == null)
					return null;

				// Progress advances one step per soundtrack received.
				task.MaxValue = listNewSoundtrack.ListNewSoundtrack.Length;
				task.CurrentValue = 0;

				var listSoundtrackToDelete = new System.Collections.Generic.List<string>();

				foreach (var newSoundtrack in listNewSoundtrack.ListNewSoundtrack)
				{
					// The helper updates the matching local item and its children. It returns a
					// non-empty id only when that soundtrack must be removed.
					var soundtrackToDelete = SoundtrackHelper.UpdateSoundtrackItemIfExistsAndChild(newSoundtrack, repository);
					if (!string.IsNullOrEmpty(soundtrackToDelete))
					{
						// A soundtrack manager for this user's collection is created for each
						// deletion, and each deleted id is also collected for the reply.
						var soundtrackManager = SoundtrackManagerFactory.Create(checkDatabaseRquest.AuthKey, checkDatabaseRquest.Collection);
						soundtrackManager.DeleteIfExists(soundtrackToDelete);
						listSoundtrackToDelete.Add(soundtrackToDelete);
					}

					task.CurrentValue++;
				}

				// One save stores the new timestamp together with every soundtrack update.
				repository.SaveChanges();

				return listSoundtrackToDelete.ToArray();
			}
		}

		/// <summary>
		/// The request's key must equal the user id stored in the collection database. On a
		/// mismatch the client must authenticate with the cloud again. On a match, the recurring
		/// tasks for the collection start without being awaited, and Success is returned.
		/// </summary>
		CheckDatabaseResult TestCredential(CheckDatabaseRequest checkDatabaseRquest, CheckDatabaseResult result, UserPaths userPaths, Repository db)
		{
			var cloudKey = db.SettingsRepository.GetDictValue(DatabaseParameters.UserId);

			if (checkDatabaseRquest.AuthKey != Guid.Parse(cloudKey))
			{
				result.ErrorCode = ErrorCode.AuthenticationCloudRequired;
				return result;
			}

			RunAsync(RecurringTasks.RunAllAsync(userPaths));

			result.ErrorCode = ErrorCode.Success;
			return result;
		}

		#endregion

		#region Version

		/// <summary>
		/// Both version fields are filled before the key check, so even a caller with a rejected
		/// key learns the server version and the Unity version it requires.
		/// </summary>
		public IsAliveResult Any(IsAliveRequest isAliveRequest)
		{
			var isAliveResult = new IsAliveResult();

			try
			{
				isAliveResult.ServerVersion = ServerVersion.SERVER_VERSION;
				isAliveResult.UnityVersionRequired = ServerVersion.UNITY_VERSION_REQUIRED;

				isAliveResult.ErrorCode = ApiKeyHelper.CheckApiKey(isAliveRequest.ApiKey, ApiKeys.CloudServer, ApiKeys.Unity, ApiKeys.Monitoring);

				return isAliveResult;
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);

				isAliveResult.ErrorCode = ErrorCode.UnexpectedError;
				return isAliveResult;
			}
		}

		/// <summary>
		/// The emulator is refused before the key is checked. The reply is sent before the restart
		/// happens, so it reflects only those two checks.
		/// </summary>
		public RestartResult Any(RestartRequest restartRequest)
		{
			var restartResult = new RestartResult();

			try
			{
				if (RenvetecController.ServerRuntimeType == ServerRuntimeType.Emulator)
				{
					restartResult.ErrorCode = ErrorCode.NotAvailableOnEmulatedServerRuntimeType;
					return restartResult;
				}

				restartResult.ErrorCode = ApiKeyHelper.CheckApiKey(restartRequest.ApiKey, ApiKeys.Unity, ApiKeys.Admin);
				if (restartResult.ErrorCode != ErrorCode.Success)
					return restartResult;

				// The old port is kept, so it can be restored if the service fails to start on the
				// new one.
				var currentPort = ConfigurationManager.Configuration.Port;

				Task.Run(() =>
				{
					// The three-second wait leaves time for this reply to be sent before the
					// service restarts.
					Thread.Sleep(3000);

					ConfigurationManager.Configuration.Port = restartRequest.Port;
					ConfigurationManager.SaveConfiguration();

					try
					{
						RenvetecController.Instance.StartService();
					}
					catch (Exception)
					{
						restartResult.ErrorCode = ErrorCode.UnexpectedError;

						// Rollback: the old port is saved back and the service is started again on
						// it.
						ConfigurationManager.Configuration.Port = currentPort;
						ConfigurationManager.SaveConfiguration();

						RenvetecController.Instance.StartService();
					}
				});
				
				return restartResult;
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);

				restartResult.ErrorCode = ErrorCode.UnexpectedError;
				return restartResult;
			}
		}

		/// <summary>
		/// Reports the cloud URL and the current server and Unity versions. When an update location
		/// is found, it adds the published version and whether the running build is newer than it.
		/// For example, a published 2.3 with 2.4 running sets IsCurrentServerBeta.
		/// </summary>
		public CheckVersionResult Any(CheckVersionRequest checkVersionRequest)
		{
			var checkVersionResult = new CheckVersionResult();

			try
			{
				var currentVersion = ServerVersion.GetVersion();

				checkVersionResult.CloudUrl = RenvetecClient.CloudUrl;
				checkVersionResult.CurrentServerVersion = ServerVersion.SERVER_VERSION;
				checkVersionResult.MinimumUnityVersion = ServerVersion.UNITY_VERSION_REQUIRED;

				var checkVersion = new CheckVersion();
				checkVersion.CheckUpdates(checkVersionRequest.Channel);
				if (checkVersion.Uri != null)
				{
					checkVersionResult.AvailableServerVersion = checkVersion.Version.ToString();
					checkVersionResult.IsCurrentServerBeta = checkVersion.Version < currentVersion;
				}

				// CanUpgrade is never set on the emulator.
				if (RenvetecController.ServerRuntimeType != ServerRuntimeType.Emulator)
					checkVersionResult.CanUpgrade = checkVersion.Version > currentVersion;

				checkVersionResult.ErrorCode = ErrorCode.Success;

				return checkVersionResult;
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);

				checkVersionResult.ErrorCode = ErrorCode.UnexpectedError;

				return checkVersionResult;
			}
		}

		/// <summary>
		/// The emulator is refused first, then the key is checked, then the upgrade outcome is
		/// mapped to an error code. Already up to date counts as Success, and any outcome not
		/// listed becomes UnexpectedError.
		/// </summary>
		public async Task<DownloadVersionResult> Any(DownloadVersionRequest downloadVersionRequest)
		{
			var downloadVersionResult = new DownloadVersionResult();

			try
			{
				if (RenvetecController.ServerRuntimeType == ServerRuntimeType.Emulator)
				{
					downloadVersionResult.ErrorCode = ErrorCode.NotAvailableOnEmulatedServerRuntimeType;
					return downloadVersionResult;
				}

				downloadVersionResult.ErrorCode = ApiKeyHelper.CheckApiKey(downloadVersionRequest.ApiKey, ApiKeys.Unity, ApiKeys.Admin);
				if (downloadVersionResult.ErrorCode != ErrorCode.Success)
					return downloadVersionResult;

				var checkVersion = new CheckVersion();

				var result = await checkVersion.Upgrade(downloadVersionRequest.Channel);

				switch (result)
				{
					case CheckUpdateEnum.UserCancel:
						downloadVersionResult.ErrorCode = ErrorCode.UpgradeUserCancel;
						break;
					case CheckUpdateEnum.CantGetFileFromAllLocation:
						downloadVersionResult.ErrorCode = ErrorCode.UpgradeCantGetFileFromAllLocation;
						break;
					case CheckUpdateEnum.UpDownLoaded:
						downloadVersionResult.ErrorCode = ErrorCode.UpgradeUpDownLoaded;
						break;
					case CheckUpdateEnum.IsAlreadyUpToDate:
						downloadVersionResult.ErrorCode = ErrorCode.Success;
						break;
					default:
						downloadVersionResult.ErrorCode = ErrorCode.UnexpectedError;
						break;
				}

				return downloadVersionResult;
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);

				Console.WriteLine(ex.Message);
				downloadVersionResult.ErrorCode = ErrorCode.UnexpectedError;

				return downloadVersionResult;
			}
		}
		#endregion

		#region Diagnostic
		/// <summary>
		/// No API key is checked. The port, firewall state, image and media library versions,
		/// runtime type and SQLite version are gathered.
		/// </summary>
		public async Task<DiagnosticResult> Any(DiagnosticRequest diagnosticRequest)
		{
			var result = new DiagnosticResult();

			try
			{
				result.Port = ConfigurationManager.Configuration.Port;

				var webDiagnostic = new WebDiagnosticTask(ConfigurationManager.Configuration.Port);
				// Only the self-hosted runtimes probe the firewall on the configured port. The
				// emulator reports NotAvailable, and any other runtime reports N/A.
				switch (RenvetecController.ServerRuntimeType)
				{
					case ServerRuntimeType.Emulator:
						result.FirewallStatus = StepState.NotAvailable.ToString();
						break;

					case ServerRuntimeType.SelfHosted:
					case ServerRuntimeType.SelfHostedForLinux:
						var state = await webDiagnostic.CheckFirewall();
						result.FirewallStatus = state.ToString();
						break;
					default:
						result.FirewallStatus = "N/A";
						break;
				}

				var pictureHelper = ServiceLocator.Current.GetInstance<IPictureHelper>();

				result.ImageLibStatus = pictureHelper.Version();
				result.MediaInfoLibStatus = AnalyseHelper.Version;
				result.ServerType = RenvetecController.ServerRuntimeType.ToString();
				result.SQLiteVersion = "SQLite : " + ConnectionManager.GetVersion();

				result.ErrorCode = ErrorCode.Success;

				return result;
			}
			catch (Exception ex)
			{
				var log = ServiceLocator.Current.GetInstance<ILog>();
				log.Error("Unexpected Error", ex);

				result.ErrorCode = ErrorCode.UnexpectedError;

				return result;
			}
		}
		#endregion
	}
}
