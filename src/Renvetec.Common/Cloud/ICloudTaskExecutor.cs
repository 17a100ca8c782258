/*
 * Defines cloud sync operations: deleting and updating categories, items, persons and menus;
 * queuing pictures, seen state and settings; replaying saved tasks; and checking whether sending
 * is allowed.
 */
using System;

namespace Renvetec.Common.Cloud
{
	public interface ICloudTaskExecutor
	{
		void DeleteCategory(Guid cloudId);

		void DeleteItem(Guid cloudId);

		void EnqueuePicture(Guid id, string poster);

		void EnqueueSetSeenState(Guid id);

		void EnqueueSaveSettings(bool themeChanged);

		void UpdateMenu(Guid id);

		void UpdateCategories(params Guid[] id);

		void UpdatePersons(params Guid[] id);

		void UpdateItem(string id);

		void LaunchSavedTasks();

		void Clear();

		void ReInitAsync();

		bool CanSendToCloud();
	}
}
