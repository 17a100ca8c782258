/*
 * Drops a trailing "Task" from recurring task names. Each such row is removed and replaced by a
 * copy with the shorter name. The copy keeps the disabled flag, last execution, last result and
 * interval.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV29 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }

        public override int DbVersion
        {
            get { return 29; }
        }

        protected override void DoWork()
        {
            var tasks = Repository.Entities.RecurringTasks.ToArray();
            foreach (var oldTask in tasks)
            {
                // The suffix is cut by length, so "ScanTask" becomes "Scan".
                if (oldTask.Name.EndsWith("Task"))
                {
                    RecurringTask newTask = new RecurringTask()
                    {
                        IsDisabled = oldTask.IsDisabled,
                        Name = oldTask.Name.Substring(0, oldTask.Name.Length - "Task".Length),
                        LastExecution = oldTask.LastExecution,
                        LastResult = oldTask.LastResult,
                        TimeSpan = oldTask.TimeSpan
                    };

                    Repository.Entities.RecurringTasks.Remove(oldTask);
                    // The check uses the array read before the loop. When a task already has the
                    // short name, the old row is still removed and the existing one is kept, with
                    // no copy added.
                    if (!tasks.Any(k => k.Name == newTask.Name))
                    {
                        Repository.Entities.RecurringTasks.Add(newTask);
                    }
                }
            }
            Repository.SaveChanges();
        }
    }
}
