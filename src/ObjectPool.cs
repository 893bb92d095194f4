/*
 * Hands out reusable objects from a list with a matching free flag per index. GetObject returns
 * the first free object or creates a new one through the generator, and FreeObject or
 * FreeAllObjects mark entries free again. Entries are never removed, so the pool only grows.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


// Generic T version
public class ObjectPool<T> {

    List<T> _objects;
    List<bool> _objectFree;
    Func<T> _objectGenerator;

    /// <summary>
    /// count pre-creates objects marked free, e.g. count 3 calls the generator three times.
    /// </summary>
    public ObjectPool(Func<T> objectGenerator, int count=0) {

        if (objectGenerator == null) {
            throw new ArgumentNullException("objectGenerator");
        }

        _objects = new List<T>();
        _objectFree = new List<bool>();
        _objectGenerator = objectGenerator;

        for (int i=0; i<count; i++) {
            _objects.Add(_objectGenerator());
            _objectFree.Add(true);
        }

    }


    /// <summary>
    /// Linear scan, so the lowest free index is reused first.
    /// </summary>
    public T GetObject() {

        for (int i = 0; i < _objects.Count; i++) {
            if (_objectFree[i] == true) {
                _objectFree[i] = false;
                return _objects[i];
            }
        }

        Debug.Log("instantiating new object");
        T item = _objectGenerator();
        _objects.Add(item);
        _objectFree.Add(false);
        return item;
    }

    public void FreeObject(T item) {
        for (int i = 0; i < _objects.Count; i++) {
            // Matches by reference identity; an item that did not come from this pool is ignored.
            if (object.ReferenceEquals(_objects[i], item)) {
                _objectFree[i] = true;
                return;
            }
        }
    }

    /// <summary>
    /// Only the flags are reset; the objects keep whatever state they had.
    /// </summary>
    public void FreeAllObjects() {
        for (int i = 0; i < _objects.Count; i++) {
            _objectFree[i] = true;
        }
    }
}
