/*
 * Describes one running task's progress and reports it through the ITaskManager found by the
 * service locator; disposing it removes it from that manager and, unless suppressed, queues a
 * closing notification.
 */
using Microsoft.Practices.ServiceLocation;
using System;

namespace Renvetec.BusinessLayer.Tasks
{
    public class TaskItem : IDisposable
	{
	    private bool _isDisposed;

	    /// <summary>
	    /// Gets a fresh GUID as Id; the other constructor takes the Id from the caller.
	    /// </summary>
	    public TaskItem(string type, Guid userId, string collection)
		{
			Type = type;			
			UserId = userId;
			Id = Guid.NewGuid();
			Collection = collection;
		}

		public TaskItem(Guid id, string type, Guid userId, string collection)
		{
			Id = id;
			Type = type;
			UserId = userId;
			Collection = collection;
		}

		public Guid Id { get; private set; }
		public string Type { get; private set; }
		public Guid UserId { get; private set; }
		public string Collection { get; private set; }
		public int MaxValue { get; set; }
		public int CurrentValue { get; set; }
		public string Info { get; set; }
		public string Worker { get; set; }
        public bool PreventNotification { get; set; }
	    public bool HasToStop { get; set; }

        /// <summary>
        /// Forwards this item to the located task manager; LocalTaskManager's Update does nothing
        /// with it.
        /// </summary>
        public void Update()
        {
            ServiceLocator.Current.GetInstance<ITaskManager>().Update(this);
        }

        public void Dispose()
        {
            //je fais dans le remove afin supprimer la tache du cache
            if(!_isDisposed)
            {
                // The flag makes repeated Dispose calls do nothing, so the removal and the
                // notification, black with duration 3 and the task type, happen once.
                _isDisposed = true;
                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                taskManager.Remove(this);
                if(!PreventNotification)
                {
                    taskManager.EnqueueNotification(UserId,
                    Collection,
                    "black",
                    3, Type);
                }
            }
        }
	}
}
