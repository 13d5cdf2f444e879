/*
 * Keeps reusable objects in two lists, free and used. Pop moves one from free to used, or creates
 * a new one when the free list is empty and AllowNews is set. Push moves it back. Objects
 * implementing IBasicPoolObj get Reset on each Pop and Released on each Push.
 */
using System;
using System.Collections.Generic;

// Represents a generic container of objects that get reused, so we waste less time on garbage collection
public class BasicPool<T> where T : class, new()
{
    public const int DefaultSize = 64;

    private List<T> freeObjs;
    private List<T> usedObjs;

    bool allowNews;

    //----------------------------------------------

    public BasicPool()
        : this(DefaultSize)
    {
    }

    public BasicPool(int size)
    {
        freeObjs = new List<T>(size);
        usedObjs = new List<T>(size);

        // Creates all size objects up front so early Pops need no allocation; the used list starts
        // empty.
        for (int i = 0; i < size; ++i)
        {
            freeObjs.Add(new T());
        }
    }

    //----------------------------------------------

    public bool AllowNews
    {
        get { return allowNews; }
        set { allowNews = value; }
    }

    public int NumUsedObjects
    {
        get { return usedObjs.Count; }
    }

    public int NumFreeObjects
    {
        get { return freeObjs.Count; }
    }

    public int TotalPoolSize
    {
        get { return (usedObjs.Count + freeObjs.Count); }
    }

    //----------------------------------------------

    public T Pop()
    {
        // Stays null when the free list is empty and AllowNews is false, so callers must check the
        // result.
        T obj = null;
        if (freeObjs.Count > 0)
        {
            // Take last object - this operation is fastest with List
            obj = freeObjs[freeObjs.Count - 1];
            freeObjs.RemoveAt(freeObjs.Count - 1);
        }
        else if (allowNews)
        {
            obj = new T();
        }

        if (obj != null)
        {
            usedObjs.Add(obj);
        }

        IBasicPoolObj poolObj = obj as IBasicPoolObj;
        if (poolObj != null)
        {
            poolObj.Reset();
        }

        return obj;
    }

    public void Push(T obj)
    {
        IBasicPoolObj iPoolObj = obj as IBasicPoolObj;
        if (iPoolObj != null)
        {
            iPoolObj.Released();
        }

        // Remove searches the used list linearly, and the object is added to the free list either
        // way.
        usedObjs.Remove(obj);
        freeObjs.Add(obj);
    }
}
