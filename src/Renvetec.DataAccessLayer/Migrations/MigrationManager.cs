using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;

using Renvetec.Models.Configuration;
using ServiceStack;
using ServiceStack.Text;

namespace Renvetec.DataAccessLayer.Migrations
{
	public class MigrationManager
	{
		private readonly MigrationTask[] _migrationTasks;
		private readonly string _minimumClientVersion;

		/// <summary>
		/// Tasks run in array order, and databaseVersion rises as each version-setting task
		/// finishes, so a task placed after one with a higher DbVersion is skipped.
		/// </summary>
		public MigrationManager(MigrationTask[] migrationTasks, string minimumClientVersion)
		{
			this._migrationTasks = migrationTasks;
			this._minimumClientVersion = minimumClientVersion;
		}

		/// <summary>
		/// Returns Ok at once when nothing is pending and no migration is asked for. Returns
		/// NeedSynchro when the user or collection is missing or an exception escapes, and
		/// otherwise the value set inside the lease. A null logs list is replaced by a local one.
		/// </summary>
		public OpenDatabase UpdateDataBase(Repository repository, bool makeMigration, bool preExist, List<string> logs = null)
		{
			if (logs == null)
			{
				logs = new List<string>();
			}
			try
			{
				if (!repository.Entities.SqlCacheRepository.NeedUpdate && !makeMigration)
				{
					logs.Add("Mise à jour inutile");
					return OpenDatabase.Ok;
				}
				if (repository.UserPaths.UserId == Guid.Empty || repository.UserPaths.Collection == null)
				{
					logs.Add($"UserId ou Collection null : {repository.UserPaths.UserId} | {repository.UserPaths.Collection}");
					return OpenDatabase.NeedSynchro;
				}
				OpenDatabase openDatabase = OpenDatabase.NeedSynchro;
				bool leaseTaken = false;
				// There is no retry limit: the loop sleeps 1500 ms after each refusal until
				// DoWithLease reports the lease taken.
				while (!leaseTaken)
				{
					Repository repositoryInsideLease = repository;
					leaseTaken = repository.Entities.SqlCacheRepository.DoWithLease(() =>
					{
						openDatabase = UpdateFromSqlCache(repositoryInsideLease, preExist, logs);
						if (openDatabase != OpenDatabase.Ok)
						{
							logs.Add("UpdateFromSqlCache à échoué");
							return;
						}
						openDatabase = OpenDatabase.NeedSynchro;
						if (makeMigration)
						{
							logs.Add($"Début de la migration : {DateTime.UtcNow}");
							openDatabase = DoMigration(repositoryInsideLease, logs);
							logs.Add($"Fin de la migration : {DateTime.UtcNow}");
						}
						else
						{
							logs.Add("Pas de migration nécessaire");
							openDatabase = OpenDatabase.Ok;
						}
					}, "database-lock");
					if (!leaseTaken)
					{
						logs.Add("On attends le lease");
						Thread.Sleep(1500);
					}
				}
				return openDatabase;
			}
			catch (Exception ex)
			{
				logs.Add($"Erreur pendant UpdateDataBase ex : {ex.Message}");
				return OpenDatabase.NeedSynchro;
			}
		}

		/// <summary>
		/// Turns off the context's SQL log during the replay and restores it in finally. A failed
		/// LastSync read is logged and the replay goes on from an empty marker. Any command error
		/// other than the two tolerated kinds returns Fail, and the transaction is disposed without
		/// Commit.
		/// </summary>
		private OpenDatabase UpdateFromSqlCache(Repository repository, bool preExist, List<string> logs = null)
		{
			if (logs == null)
			{
				logs = new List<string>();
			}
			string lastSqlCommand = string.Empty;
			string lastSync = "";

			Action<string> dbLog = repository.Entities.Database.Log;
			try
			{
				repository.Entities.Database.Log = null;
				try
				{
					lastSync = repository.SettingsRepository.GetDictValue(DatabaseParameters.LastSync);
					logs.Add($"LastSync = {lastSync}");
				}
				catch (Exception ex)
				{
					logs.Add($"Impossible de récupérer LastSync => ex : {ex.Message}");
					logs.Add($"repository null? {repository == null} ; ");
				}

				string newLastSync = lastSync;
				repository.Entities.SqlCacheRepository.GetSql(preExist, newLastSync, (sql, syn) =>
				{
					if (sql==null || !sql.Any())
					{
						logs.Add("Pas de requêtes SQL");
						return;
					}
					
					int nbSql = sql.Count();
					logs.Add($"Nombre de requêtes à appliquer: {nbSql}");

					// Checking logs[0] first keeps a single "LOG" marker when the same list is
					// reused.
					if (nbSql > 900)
					{
						// Pour avoir des logs plus détaillés
						if (logs[0] != "LOG")
						{
							logs.Insert(0, "LOG");
						}
					}

					newLastSync = syn;
					logs.Add($"+ Début des sqlCache : {DateTime.UtcNow}");
					using (var dbTransaction = repository.Entities.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
					{
						using (JsConfigScope scope = JsConfig.BeginScope())
						{
							scope.IncludeTypeInfo = true;

							// Sleeps 200 ms when index is a multiple of 200, so 1000 commands
							// pause at 0, 200, 400, 600 and 800, five times in all. A skipped
							// command also skips this pause.
							for (var index = 0; index < sql.Length; index++)
							{
								lastSqlCommand = sql[index];
								SqlCommandLog sqlCommand = sql[index].FromJson<SqlCommandLog>();
								try
								{
									repository.Entities.ExecuteSqlCommand(sqlCommand);
								}
								catch (Exception ex)
								{
									// These two SQLite errors are passed over and the loop moves
									// on; any other error rethrows and the transaction is
									// abandoned.
									if (ex.Message.StartsWith("constraint failed") || ex.Message.StartsWith("duplicate column name"))
									{
										continue;
									}
									else
									{
										throw;
									}
								}
								if (index % 200 == 0)
								{
									Thread.Sleep(200);
								}
							}
						}
						// The new marker is saved inside the same transaction, so it advances only
						// together with the commands.
						repository.SettingsRepository.SetDictValue(DatabaseParameters.LastSync, newLastSync);
						repository.SaveChanges();
						dbTransaction.Commit();
					}
				});
				return OpenDatabase.Ok;
			}
			catch (Exception e)
			{
				logs.Add("Erreur pendant UpdateFromSqlCache");
				logs.Add($"Exception : {e.Message}");
				logs.Add($"LastSync : {lastSync} | Sql command : {lastSqlCommand}");

				return OpenDatabase.Fail;
			}
			finally
			{
				logs.Add($"+ Fin des sqlCache : {DateTime.UtcNow}");
				repository.Entities.Database.Log = dbLog;
			}
		}

		/// <summary>
		/// Reads user_version, then runs each task with a higher DbVersion, reporting progress with
		/// a count from 1. For example, version 3 and tasks 2, 4, 5 run 4 then 5 as steps 1 and 2.
		/// The first failure rolls back, logs and returns Fail, but the finally block still writes
		/// RunningMigrationName and saves.
		/// </summary>
		private OpenDatabase DoMigration(Repository repository, List<string> logs = null)
		{
			if (logs == null)
			{
				logs = new List<string>();
			}

			long databaseVersion = GetDatabaseVersion(repository);
			logs.Add($"version de la database : {databaseVersion}");
			logs.Add($"Nombre de migrations : {_migrationTasks.Length}");

			int nbCurrentMigration = 0;
			for (int index = 0; index < _migrationTasks.Length; index++)
			{
				MigrationTask task = _migrationTasks[index];
				if (databaseVersion >= task.DbVersion)
				{
					continue;
				}

				nbCurrentMigration++;
				string nameTask = "";

				try
				{
					if (repository.OnProgess != null)
					{
						repository.OnProgess.Invoke($"Migration {task.DbVersion}", nbCurrentMigration);
					}
					task.DoWork(repository);
					// A task with SetVersion false leaves the version unchanged, so it runs again
					// on a later call unless a later task raises the version past it.
					if (task.SetVersion)
					{
						SetDatabaseVersion(task.DbVersion, repository);
						databaseVersion = task.DbVersion;
					}
					repository.SettingsRepository.SetDictValue(DatabaseParameters.MinimumClientVersion, _minimumClientVersion);
				}
				catch (Exception e)
				{
					repository.Rollback();
					logs.Add($"Echec de la migration {task.DbVersion}; ex : {e.Message}");
					return OpenDatabase.Fail;
				}
				finally
				{
					repository.SettingsRepository.SetDictValue(DatabaseParameters.RunningMigrationName, nameTask);
					repository.SaveChanges();
				}
			}
			return OpenDatabase.Ok;
		}

		/// <summary>
		/// Met à jour la version de la base de données.
		/// </summary>
		/// <param name="i">La version.</param>
		private long SetDatabaseVersion(long i, Repository repository)
		{

			string sql =
				string.Format(
					@"PRAGMA user_version = {0};",
					i);
			repository.Entities.ExecuteSqlCommand(sql);

			return i;
		}

		/// <summary>
		/// Récupère la version de la base de données
		/// </summary>
		public static long GetDatabaseVersion(Repository repository)
		{
			// PRAGMA user_version est fonction de sqlite
			string sql = "PRAGMA user_version;";
			// FirstOrDefault yields 0 if no row comes back; a fresh SQLite file also reports 0.
			var databaseVersion = repository.Entities.SqlQuery<long>(sql).FirstOrDefault();
		   
			return databaseVersion;
		}

		/// <summary>
		/// Récupère la dernière version de la base de données attendue (d'après les migrations présentes.)
		/// </summary>
		public int GetExpectedDatabaseVersion()
		{
			if (_migrationTasks == null)
			{
				return 0;
			}

			return _migrationTasks.Max(k => k.DbVersion);
		}

		public int GetNumberMigrationNeeded(long currentVersion)
		{
			if (_migrationTasks == null)
			{
				return 0;
			}

			try
			{
				// With current version 3 and tasks 2, 4, 5 this gives 2; any exception while
				// counting gives 0.
				return _migrationTasks.Count(k => k.DbVersion > currentVersion);
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
