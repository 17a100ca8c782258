/*
 * Data shape for a logged SQL command: its text plus named, typed parameters. SqlParameterLog is
 * the untyped base that Entities.ExecuteSqlCommand reads through GetValue, while the generic
 * subclass holds the value as a T.
 */
using System.Data;
using System.Data.SQLite;

namespace Renvetec.Models.Configuration
{
    public class SqlCommandLog
    {
        public string SqlCommand { get; set; }
        public SqlParameterLog[] Parameters { get; set; }
    }

    public abstract class SqlParameterLog
    {
        public abstract void SetValue(object value);

        public abstract object GetValue();
        
        public string Name { get; set; }
        public DbType DbType { get; set; }
    }

    public class SqlParameterLog<T> : SqlParameterLog
    {
        public T Value { get; set; }

        public override void SetValue(object value)
        {
            // Throws InvalidCastException when value is not a T; null passes only when T is a
            // reference or nullable type.
            Value = (T) value;
        }
        
        public override object GetValue()
        {
            return Value;
        }
    }
}
