/*
 * Reuses pooled objects by keeping them all in one list split by _nextAvailableIndex: entries
 * before it are in use and entries from it onward are free. New hands out the first free entry or
 * grows the pool through the sync or async factory. Return moves an object to the end of the list
 * and lowers the index, so it falls into the free part. GameObjects and Components are parented
 * under a container GameObject made in the constructor, and Destroy returns everything, runs the
 * destroy action, clears the list and destroys the container.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class ObjectPool<T> where T : class
	{
		private readonly List<T> _objects;

		/// <summary>
		/// 同期的に必ずT s.t. Object+を返さなければならない
		/// </summary>
		private Func<int, T> _factoryMethod;
		/// <summary>
		/// 非同期で生成する場合もあるため、戻り値がTではなくvoidです
		/// </summary>
		private Action<int, Action<T>> _asyncFactoryMethod;
		private Action<T> _resetAction;
		private Action<T> _onetimeInitAction;
		private Action<T> _destroyAction;
		/// <summary>
		/// Count of objects in use and the index of the next free one.
		/// </summary>
		private int _nextAvailableIndex;

		public ObjectPool(int initialBufferSize, Func<int, T> factoryMethod, Action<T> resetAction = null, Action<T> onetimeInitAction = null, Action<T> destroyAction = null)
		{
			_objects = new List<T>(initialBufferSize);
			_factoryMethod = factoryMethod;
			_resetAction = resetAction;
			_onetimeInitAction = onetimeInitAction;
			_destroyAction = destroyAction;
			CreateContainer();
		}

		/// <summary>
		/// 生成メソッドが非同期
		/// </summary>
		public ObjectPool(int initialBufferSize, Action<int, Action<T>> asyncFactoryMethod, Action<T> resetAction = null, Action<T> onetimeInitAction = null, Action<T> destroyAction = null)
		{
			_objects = new List<T>(initialBufferSize);
			_asyncFactoryMethod = asyncFactoryMethod;
			_resetAction = resetAction;
			_onetimeInitAction = onetimeInitAction;
			_destroyAction = destroyAction;
			CreateContainer();
		}

		public GameObject Container { get; private set; }
		public int Count {get { return _objects.Count; }}

		/// <summary>
		/// プールに空きのオブジェクトインスタンスがあればそれを使います
		/// 無ければファクトリメソッドが定義されていればそれで生成します
		/// つまり認可(new)するための型情報が必要な場合は、ファクトリメソッドを与えてください
		/// 
		/// 非同期のファクトリメソッドで生成する場合は、生成されたインスタンスはプールに追加されますが、戻り値はnull
		/// 
		/// 何もない場合は、null
		/// </summary>
		public T New()
		{
			/// Newの最中にNewを呼ぶような所業は、しないだろうの世界感
			if (_nextAvailableIndex < _objects.Count) {
				T o = _objects[_nextAvailableIndex];
				_nextAvailableIndex++;
				return o;
			} else if (_factoryMethod != null) {
				// The factory gets the index the new object will take, which equals the current
				// count.
				return AddPool(_factoryMethod(_nextAvailableIndex));
			} else if (_asyncFactoryMethod != null) {
				// The object enters the pool as free only when the callback runs, and New returns
				// null here; a later New hands it out.
				_asyncFactoryMethod(_nextAvailableIndex, (t) => { AddPool(t); _nextAvailableIndex--; });
			}
			return null;
		}

		private T AddPool(T t)
		{
			_objects.Add(t);
			_nextAvailableIndex++;
			// The one-time init runs only when an object joins the pool, while the reset action
			// runs on each Return.
			if (_onetimeInitAction != null) _onetimeInitAction(t);
			SetHierarchy(t);
			return t;
		}

		public void Return(T t)
		{
			if (t == null)
				return;
			if (!_objects.Contains(t))
				return;
			// An object already in the free part is ignored, so returning it twice lowers the
			// index only once.
			if (_objects.IndexOf(t) >= _nextAvailableIndex)
				return;

			SetHierarchy(t);
			// For example, with [A,B,C,D] and the index at 3, returning B gives [A,C,D,B] with the
			// index at 2, leaving A and C in use.
			_objects.Remove(t);
			_objects.Add(t);
			_nextAvailableIndex--;
			if (_resetAction != null)
				_resetAction(t);
		}

		public void SetHierarchy(T t)
		{
			// Objects that are neither GameObjects nor Components are not reparented.
			var go = t as GameObject;
			var com = t as Component;
			if (go != null)
				go.transform.parent = Container.transform;
			else if (com != null)
				com.gameObject.transform.parent = Container.transform;
		}

		private void CreateContainer()
		{
			if (Container != null)
				return;

			Container = new GameObject("_objectPool_");
		}

		private void DestroyContainer()
		{
			GameObject.Destroy(Container);
			Container = null;
		}

		public void ReturnAll()
		{
			// Return reorders the list, so it works on a copy.
			var buffer = new List<T>(_objects);
			buffer.ForEach(Return);
			_nextAvailableIndex = 0;
		}

		public void Destroy()
		{
			ReturnAll();
			// By this point every object is free, so the reset action has already run for those
			// that were in use.
			if (_destroyAction != null)
				_objects.ForEach(_destroyAction);

			_objects.Clear();
			_factoryMethod = null;
			_asyncFactoryMethod = null;
			_resetAction = null;
			_onetimeInitAction = null;
			_destroyAction = null;

			DestroyContainer();
		}
	}
}
