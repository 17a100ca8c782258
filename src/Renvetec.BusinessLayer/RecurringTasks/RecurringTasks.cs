/*
 * Serves as the base for maintenance tasks and as the runner that schedules them for each user
 * collection. Run finds the subclass by naming convention and loads or creates its stored schedule
 * record. It then decides whether an automatic run is due, executes the task with a progress item
 * and records the outcome.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.RecurringTasks
{
	public abstract class RecurringTasks
	{
		/// <summary>
		/// Holds every TaskType value in enum order; RunAllAsync runs them one after another as
		/// automatic runs.
		/// </summary>
		public static TaskType[] Types { get; } = Enum.GetValues(typeof(TaskType)).Cast<TaskType>().ToArray();

		protected abstract TaskType Type { get; }

		protected abstract TimeSpan DefaultTimeSpan { get; }

		public abstract Task Execute(UserPaths userPaths, TaskItem taskItem);

		public static async Task Run(TaskType taskType, UserPaths userPaths, bool isAuto)
		{
			var task = Create(taskType);

			using (var repository = new DataAccessLayer.Repositories.Repository(userPaths))
			{
				var dbTask = repository.SettingsRepository.GetRecurringTask(taskType.ToString());

				if (dbTask == null)
				{
					dbTask = new RecurringTask { Name = taskType.ToString(), TimeSpan = task.DefaultTimeSpan.Ticks };
					repository.Entities.RecurringTasks.Add(dbTask);
				}

				// A stored interval of zero turns off automatic runs. DeleteDuplicate,
				// DeleteEmptyItems and ReactivateGroups default to zero, so a freshly created
				// record for them is skipped here.
				if (isAuto && dbTask.TimeSpan == 0)
				{
					return;
				}

				// For example, a one-day interval with the last run ten hours ago is skipped.
				// Manual runs bypass both checks.
				if (isAuto && DateTime.UtcNow - dbTask.LastExecution <= TimeSpan.FromTicks(dbTask.TimeSpan))
				{
					return;
				}

				try
				{
					// The time is stamped before execution, so a failing run also counts toward
					// the next interval, and its exception text lands in LastResult.
					dbTask.LastExecution = DateTime.UtcNow;
					dbTask.LastResult = null;

					var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();

					using (var taskItem = taskManager.Create(taskType.ToString(), userPaths.UserId, userPaths.Collection))
					{
						await task.Execute(userPaths, taskItem);

						if (isAuto)
						{
							// Set before the task item is disposed, so automatic runs suppress the
							// notification.
							taskItem.PreventNotification = true;
						}
					}
				}
				catch (Exception e)
				{
					dbTask.LastResult = e.ToString();
				}

				// One save stores any new record, the time stamp and the result.
				repository.SaveChanges();
			}
		}

		public static async Task RunAllAsync(UserPaths userPaths)
		{
			foreach (var taskType in Types)
			{
				await Run(taskType, userPaths, true);
			}
		}

		public static RecurringTasks Create(TaskType taskType)
		{
			var type = typeof(RecurringTasks);

			// For example, TaskType.DeleteDuplicate resolves to
			// "Renvetec.BusinessLayer.RecurringTasks.DeleteDuplicateTask" in this assembly; when
			// no type matches, the result is null.
			var te = type.Assembly.GetType(type.Namespace + "." + taskType + "Task");

			if (te == null) return null;

			return Activator.CreateInstance(te) as RecurringTasks;
		}
	}
}
