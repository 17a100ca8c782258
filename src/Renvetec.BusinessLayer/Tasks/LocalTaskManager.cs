/*
 * Keeps tasks and pending notifications in memory, guarded by one lock shared by all instances.
 * Tasks are matched by user id and collection, and also by type for GetOrCreate and Exist;
 * notifications are stacked per "userId-collection" key and drained in one read by
 * GetNotifications. Create and GetOrCreate call other locked members while holding the lock, which
 * works because a C# lock is reentrant for the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Tasks
{
	public class LocalTaskManager : ITaskManager
	{
		/// <summary>
		/// HashSet of TaskItem, which defines no equality of its own, so two items with the same Id
		/// are still separate entries.
		/// </summary>
		private readonly HashSet<TaskItem> _tasks = new HashSet<TaskItem>();
		private readonly Dictionary<string, Stack<Notification>> _notifications = new Dictionary<string, Stack<Notification>>();
		private static readonly object Lock = new object();

		private void Add(TaskItem item)
		{
			lock (Lock)
				_tasks.Add(item);
		}        

		public void Clean()
		{
			_tasks.Clear();
		}

		public void Update(TaskItem taskItem)
		{
			//no need for implementation here these informations are saved locally
		}

		public void Remove(TaskItem item)
		{
			lock (Lock)
			{
				if (_tasks.Contains(item))
					_tasks.Remove(item);
			}
		}

		public TaskItem[] GetTasks(Guid userId, string collection)
		{
			lock (Lock)
				return _tasks.Where(k => k.UserId == userId && k.Collection == collection).ToArray();
		}

		public int GetTasksCount(Guid userId, string collection)
		{
			lock (Lock)
				return _tasks.Count(k => k.UserId == userId && k.Collection == collection);

		}

        public TaskItem Create(string type, Guid userId, string collection)
		{
			lock (Lock)
			{
				var task = new TaskItem(type, userId, collection);
				Add(task);
				return task;
			}
		}

		public TaskItem Create(Guid id, string type, Guid userId, string collection)
		{
			lock (Lock)
			{
				var task = new TaskItem(id, type, userId, collection);
				Add(task);
				return task;
			}
		}

		public bool Exist(Guid userId, string collection, string type)
		{
			lock (Lock)
				return _tasks.Any(k => k.UserId == userId && k.Type == type && k.Collection == collection);
		}

		public TaskItem GetOrCreate(string type, Guid userId, string collection)
		{			
            bool temp;
		    return GetOrCreate(type, userId, collection, out temp);
		}

        public TaskItem GetOrCreate(string type, Guid userId, string collection, out bool isNewTask)
        {
            lock (Lock)
            {
                isNewTask = false;
                // Lookup and creation run under one lock, so two threads asking for the same type
                // get the same task; isNewTask tells the caller which path ran.
                TaskItem task = GetTasks(userId, collection).FirstOrDefault(k => k.Type == type);
                if (task == null)
                {
                    isNewTask = true;
                    task = Create(type, userId, collection);
                }
                return task;
            }
		}

		/// <summary>
		/// Forwards to the overload below, so both return null in this manager.
		/// </summary>
		public TaskItem[] GetScasTasks()
		{
			return GetScasTasks(null);
		}

		public TaskItem[] GetScasTasks(string tasksTableName)
		{
			return null;
		}

        public Notification[] GetNotifications(Guid userId, string collection)
		{
			lock (Lock)
			{
				string notificationKey = string.Concat(userId, "-", collection);

				if(!_notifications.ContainsKey(notificationKey))
					_notifications.Add(notificationKey, new Stack<Notification>());

				// The stack's array lists newest first, and the stack is then emptied, so each
				// notification is returned once; an unknown key gets an empty stack and yields an
				// empty array.
				Notification[] notification = _notifications[notificationKey].ToArray();

				_notifications[notificationKey].Clear();
				
				return notification;
			}
		}

		public void EnqueueNotification(Guid userId, string collection, string color, int duration, string type, params string[] parameters)
		{
			lock (Lock)
			{
				string notificationKey = string.Concat(userId, "-", collection);

				if (!_notifications.ContainsKey(notificationKey))
					_notifications.Add(notificationKey, new Stack<Notification>());

				// Parameters are stored as JSON text, the creation time as UTC ticks, and the type
				// in Vid.
				_notifications[notificationKey].Push(new Notification
				{
					Color = color,
					Creation = DateTime.UtcNow.Ticks,
					Duration = duration,
					Params = parameters != null ? parameters.ToJson() : null,				
					Vid = type					
				});
			}
		}
	}
}
