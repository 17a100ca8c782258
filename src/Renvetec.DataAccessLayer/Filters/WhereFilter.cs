using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	/// <summary>
	/// Base for filters that narrow a query with a predicate over T. The entities and source
	/// arguments let a predicate build subqueries.
	/// </summary>
	[DataContract]
	public abstract class WhereFilter<T>: Filter<T>
	{
		/// <summary>
		/// Valide le résultat d'un index par les filtres.
		/// </summary>
		/// <returns>Vrai si le résultat fait partie de résultat.</returns>
        public abstract Expression<Func<T, bool>> GetExpression(Entities entities, IQueryable<T> source);
	}
}
