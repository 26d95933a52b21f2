/*
 * Dispatches a model notification to the observer method of the best-fitting IModelObserver<T>,
 * which is found by reflection and cached per pair of observer type and object type. Linked and
 * unlinked notifications are matched by the type of the link source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Calls the observer's IModelObserver&lt;T&gt; whose T fits the runtime type of the object;
	/// where several fit, the one of the most derived T.
	/// </summary>
	public class ModelHierarchyWalkerStdImpl : IModelHierarchyWalker
	{
		/// <summary>
		/// Null values are cached too, so pairs without any fitting interface are skipped without a
		/// new search.
		/// </summary>
		private readonly Dictionary<Tuple<Type, Type>, Type> mObserverInterfaces = new Dictionary<Tuple<Type, Type>, Type>();

		private void Call(IModelObserver modelObserver, ModelObject modelObject, string methodName, params object[] arguments)
		{
			var key = Tuple.Create(modelObserver.GetType(), modelObject.GetType());
			Type observerInterface;
			if (!mObserverInterfaces.TryGetValue(key, out observerInterface))
			{
				// Example: an observer implementing IModelObserver<ModelObject> and
				// IModelObserver<D>, with D derived from ModelObject, gets a D object through the
				// D interface, because D's base chain is one step longer.
				observerInterface = modelObserver.GetType().GetInterfaces()
					.Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IModelObserver<>) && i.GenericTypeArguments[0].IsInstanceOfType(modelObject))
					.OrderByDescending(i => Depth(i.GenericTypeArguments[0]))
					.FirstOrDefault();
				mObserverInterfaces[key] = observerInterface;
			}
			if (observerInterface != null)
			{
				observerInterface.GetMethod(methodName).Invoke(modelObserver, arguments);
			}
		}

		/// <summary>
		/// Counts the type and each base type up to object; an interface has no base type and
		/// counts 1.
		/// </summary>
		private static int Depth(Type type)
		{
			int depth = 0;
			for (var t = type; t != null; t = t.BaseType)
			{
				depth++;
			}
			return depth;
		}

		#region IModelHierarchyWalker Members

		public void UnregisterModelObserver(IModelObserver modelObserver)
		{
			// The entries of every observer of that type are removed, and they are rebuilt on the
			// next call.
			foreach (var key in mObserverInterfaces.Keys.Where(k => k.Item1 == modelObserver.GetType()).ToList())
			{
				mObserverInterfaces.Remove(key);
			}
		}

		public void CallPostPropChange(IModelObserver modelObserver, ModelObject modelObject)
		{
			Call(modelObserver, modelObject, "OnNotifyPostPropChange", modelObject);
		}

		public void CallPostDelete(IModelObserver modelObserver, ModelObject modelObject)
		{
			Call(modelObserver, modelObject, "OnNotifyObjectDeleted", modelObject);
		}

		public void CallObjectCreated(IModelObserver modelObserver, ModelObject modelObject)
		{
			Call(modelObserver, modelObject, "OnNotifyObjectCreated", modelObject);
		}

		public void CallObjectLinked(IModelObserver modelObserver, ModelObject linkSource, ModelObject linkDestination, int linkType)
		{
			Call(modelObserver, linkSource, "OnNotifyObjectLinked", linkSource, linkDestination, linkType);
		}

		public void CallObjectUnlinked(IModelObserver modelObserver, ModelObject linkSource, ModelObject linkDestination, int linkType)
		{
			Call(modelObserver, linkSource, "OnNotifyObjectUnlinked", linkSource, linkDestination, linkType);
		}

		#endregion
	}
}
