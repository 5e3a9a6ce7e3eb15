using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Telsatix.GameLibrary
{
	internal class EntryBase
	{
		public WeakReference subscriber;
		public MethodInfo method;
		public WeakReference target;
		
		/// <summary>
		/// Two entries match when their method and target are the same: both targets alive, or both
		/// null, as static methods have.
		/// </summary>
		public override bool Equals(object other)
		{
			EntryBase entry = other as EntryBase;
			if (entry == null)
			{
				return false;
			}
			
			return method == entry.method
				&& target.IsAlive == entry.target.IsAlive
				&& target.Target == entry.target.Target;
		}
		
		/// <summary>
		/// Hashes the method only, so it never depends on a target that may be collected.
		/// </summary>
		public override int GetHashCode()
		{
			return this.method.GetHashCode();
		}
	}
	
	// この実装は lambda closure に対応している。しかし、 static method に渡される closure object が GC の対象になることは想定していない
	// 通常の event handler と違い、 lambda exporession を渡した場合であっても GC によって解除される可能性が存在することに注意する必要がある
	
	public class WeakAction<T>
	{
		private List<EntryBase> entries = new List<EntryBase>();
		
		public void Add(object subscriber, Action<T> action)
		{
			entries.Add(new Entry(subscriber, action));
		}
		
		public bool Remove(object subscriber, Action<T> action)
		{
			return entries.Remove(new Entry(subscriber, action));
		}
		
		/// <summary>
		/// Callbacks run only while their subscriber is alive; entries whose subscriber is gone are
		/// dropped after the loop.
		/// </summary>
		public void Invoke(T param)
		{
			object[] args = new object[] { param };
			
			List<EntryBase> deadEntries = new List<EntryBase>();
			
			// 呼ばれているうちに List が弄られると見つけるから今まで通り List のコピーを取って回す
			// あと、 GC の対象になる値を拾わない。 
			List<EntryBase> invocationList = new List<EntryBase>(entries);
			
			foreach (Entry entry in invocationList)
			{
				if (entry.subscriber.IsAlive)
				{
					entry.method.Invoke(entry.target.Target, args);
				}
				else
				{
					// ここで死んでたやつらを拾って回してる
					deadEntries.Add(entry);
				}
			}
			
			foreach (Entry entry in deadEntries)
			{
				entries.RemoveAll(e => object.ReferenceEquals(e, entry));
			}
		}
		
		private class Entry : EntryBase
		{
			private object actionHolder;
			
			public Entry(object subscriber, Action<T> action)
			{
				// Compiler-generated targets are lambda closures; if nothing else holds them they
				// could be collected, so the delegate is kept alive here.
				bool shouldExtendLifetimeToObjectClosure 
					= action.Target != null 
					&& action.Target.GetType()
						   .GetCustomAttributes(typeof(CompilerGeneratedAttribute), false).Count() > 0;
				
				this.subscriber = new WeakReference(subscriber);
				this.method = action.Method;
				this.target = new WeakReference(action.Target);
				
				if (shouldExtendLifetimeToObjectClosure)
				{
					this.actionHolder = action;
				}
			}
		}
	}
}
