/*
 * Abstract base for service data: subclasses build an IServiceData from JSON through Create, and
 * InjectTestData writes a test value into a field named by a lambda.
 */
using System.Reflection;
using System.Linq.Expressions;

namespace DorvaDex.Data
{
	public abstract class ServiceData : DataObject, IServiceData
	{
		#region IServiceData implementation

		public abstract IServiceData Create (JSONObject json)
		;
		#endregion

		public  ServiceData()
		{
		
		}
		
		public  ServiceData(JSONObject json)
		{
			
		}
		
		public void InjectTestData<T>(Expression<System.Func<T>> expr, T value)
		{
			// The lambda body must be a plain member access such as () => _field; any other
			// expression makes this cast throw.
			var memberExpression = (MemberExpression)expr.Body;
			var fieldInfo = GetType().GetField( memberExpression.Member.Name,
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy );
			
			fieldInfo.SetValue( this, value );
		}
	}
}
