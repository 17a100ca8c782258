/*
 * Category filter whose expression keeps only categories with IsDisabled false; the entities and
 * source arguments are not used.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
 using Renvetec.Models;

 namespace Renvetec.DataAccessLayer.Filters
 {
     [DataContract]
    public class CategoryDisabledFilter : WhereFilterCategory
    {
        public override Expression<Func<Category, bool>> GetExpression(Entities entities, IQueryable<Category> source)
        {
			return g => !g.IsDisabled;
        }
     }
 }
