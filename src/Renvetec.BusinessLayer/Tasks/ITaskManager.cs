/*
 * Contract for task items scoped by user id and collection. Tasks can be created with or without a
 * given id, fetched or created by type (optionally reporting whether the task is new), queried,
 * updated, removed and cleaned. It also queues and reads notifications.
 */
using System;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer.Tasks
{
    public interface ITaskManager
    {
        void Remove(TaskItem item);
        TaskItem[] GetTasks(Guid userId, string collection);
        int GetTasksCount(Guid userId, string collection);
        TaskItem Create(string type, Guid userId, string collection);
        TaskItem Create(Guid id, string type, Guid userId, string collection);
        void Clean();
        void Update(TaskItem taskItem);
        bool Exist(Guid userId, string collection, string type);
        TaskItem GetOrCreate(string type, Guid userId, string collection);
        TaskItem GetOrCreate(string type, Guid userId, string collection, out bool isNewTask);
        /// <summary>
        /// The GetScasTasks overloads take no user or collection; one of them takes a table name.
        /// </summary>
        TaskItem[] GetScasTasks();
        TaskItem[] GetScasTasks(string tasksTableName);
        Notification[] GetNotifications(Guid userId, string collection);
        void EnqueueNotification(Guid authKey, string collection, string color, int duration, string type,
            params string[] parameters);
    }
}
