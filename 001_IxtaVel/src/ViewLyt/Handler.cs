/*
 * Parse-event callbacks that do nothing by default; subclasses override only what they need.
 */
using System.Collections.Generic;

namespace ViewLyt
{
	abstract class Handler
	{
		public virtual void StartDocument() {}
		public virtual void StartElement(TAG tag, Dictionary<object,object> attrs) {}
		public virtual void EndElement(TAG tag) {}
		public virtual void EndDocument() {}
	}
}
