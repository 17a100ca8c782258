/*
 * Property attribute that, when constructed, resolves the referenced entity type to its table name
 * and the name of its key property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Reflection;

namespace Renvetec.Models.Schema
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class TriggerOnDeleteCascade : Attribute
    {
        public string TableReference { get; private set; }
        public string TableReferenceKey { get; private set; }

        public TriggerOnDeleteCascade(Type tableType)
        {
            // Falls back to the class name when there is no Table attribute; Person, with
            // Table("People"), gives People.
            TableReference = tableType.Name;

            var attrib = tableType.GetCustomAttribute<TableAttribute>();
            if (attrib != null && attrib.Name != null)
                TableReference = attrib.Name;


            // The last property marked Key wins, and with none TableReferenceKey stays null; Item
            // yields Id, found through AbstractItem because GetProperties includes inherited
            // public properties.
            foreach (var prop in tableType.GetProperties())
            {
                var attributes = prop.GetCustomAttribute<KeyAttribute>();
                if (attributes != null)
                    TableReferenceKey = prop.Name;
            }
        }
    }
}
