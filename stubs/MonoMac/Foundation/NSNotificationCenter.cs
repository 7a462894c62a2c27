// Stands in for MonoMac.Foundation.NSNotificationCenter: a posted notification calls each matching observer's exported method.
using System;
using System.Collections.Generic;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSNotificationCenter", true)]
	public class NSNotificationCenter : NSObject
	{
		class Observation
		{
			public NSObject Observer;
			public Selector Selector;
			public NSString Name;
			public NSObject Object;
		}

		static readonly NSNotificationCenter defaultCenter = new NSNotificationCenter ();
		/// <summary>
		/// This list holds each observer strongly, so an observer stays alive until it is removed,
		/// while Cocoa's center does not retain observers added with a selector.
		/// </summary>
		readonly List<Observation> observations = new List<Observation> ();

		public static NSNotificationCenter DefaultCenter {
			get { return defaultCenter; }
		}

		public void AddObserver (NSObject observer, Selector aSelector, NSString aName, NSObject anObject)
		{
			if (observer == null)
				throw new ArgumentNullException ("observer");
			lock (observations)
				observations.Add (new Observation { Observer = observer, Selector = aSelector, Name = aName, Object = anObject });
			ObserverAdded (aName);
		}

		public void RemoveObserver (NSObject observer, NSString aName, NSObject anObject)
		{
			lock (observations)
				observations.RemoveAll (o => o.Observer == observer && (aName == null || aName.Equals (o.Name)) && (anObject == null || anObject == o.Object));
		}

		internal virtual void ObserverAdded (NSString name)
		{
		}

		internal void Post (NSNotification notification)
		{
			List<Observation> matching;
			lock (observations)
				matching = observations.FindAll (o => (o.Name == null || o.Name.Equals (notification.Name)) && (o.Object == null || o.Object == notification.Object));
			foreach (var o in matching) {
				lock (observations)
					if (!observations.Contains (o))
						continue;
				Dispatcher.Send (o.Observer, o.Selector.Name, notification);
			}
		}

		internal void Post (NSString name, NSObject obj, NSDictionary userInfo)
		{
			Post (new NSNotification (name, obj, userInfo));
		}
	}
}
