/*
 * Database log formatter that writes none of the usual log output: the connection, transaction,
 * parameter and result hooks are overridden with empty bodies. Executed is the one hook with work:
 * after the base handling it hands the command to the owning Entities context, which keeps it and
 * disposes it in Entities.Dispose. SQLiteConfiguration installs this formatter for every context
 * it configures.
 */
using System.Data.Entity.Infrastructure.Interception;
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SQLite;

namespace Renvetec.Models.Configuration
{
    public class SaveChangesFormatter : DatabaseLogFormatter
    {
        public SaveChangesFormatter(DbContext context, Action<string> writeAction) : base(context, writeAction)
        {
        }

        /// <summary>
        /// This empty override and the ones below suppress the base formatter's output for these
        /// events.
        /// </summary>
        public override void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext)
        {
        }

        public override void Closed(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
        {
        }

        public override void Committed(DbTransaction transaction, DbTransactionInterceptionContext interceptionContext)
        {
        }

        public override void Disposing(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
        {
        }

        
        public override void Disposing(DbTransaction transaction, DbTransactionInterceptionContext interceptionContext)
        {
        }

        /// <summary>
        /// LogParameter and LogResult are empty as well, so parameter values and results are not
        /// written either.
        /// </summary>
        public override void LogParameter<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext, DbParameter parameter)
        {
        }

        public override void LogResult<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext)
        {
        }

        public override void Opened(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
        {
        }

        public override void RolledBack(DbTransaction transaction, DbTransactionInterceptionContext interceptionContext)
        {
        }

        /// <summary>
        /// Runs for each command executed while this formatter is attached to a context.
        /// </summary>
        public override void Executed<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext)
        {
            base.Executed(command, interceptionContext);
          
            // Other contexts get only the base handling; for an Entities context the command is
            // queued and disposed later with that context.
            if (Context is Entities)
            {
                var entities = Context as Entities;
               
                entities.AddCommandToDispose(command);
            }
        }
    }
}
