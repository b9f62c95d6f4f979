/*
 * Wraps a Queue so that each enqueue, dequeue, count, search and clear runs under one lock. Each
 * call is atomic on its own, but a Count followed by a Dequeue is not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Restaurant
{
	class EventQueue<Type>
	{
		// === private ===
		private System.Object m_lock = new object();
		private Queue<Type> m_queue = new Queue<Type>();

		// === public ===
		public EventQueue() {
		}

		// === PublicMethod ===
		public void Enqueue(Type e){
			lock(m_lock){
				m_queue.Enqueue(e);
			}
		}

        public Type Dequeue(){
			Type value;
			lock(m_lock){
				// Throws when the queue is empty, as Queue.Dequeue does. ExecQueue bounds its loop
				// by Count first.
				value = m_queue.Dequeue();
			}
			return value;
        }

		public int Count {
			get {
				int value = 0;

				lock(m_lock){
					value = m_queue.Count;
				}

				return value;
			}
		}

		public bool Any(Func<Type, bool> pred) {
			bool ret = false;
			lock (m_lock) {
				ret = m_queue.Any(pred);
			}
			return ret;
		}

		public void Clear() {
			lock (m_lock) {
				m_queue.Clear();
			}
		}
	}
}
