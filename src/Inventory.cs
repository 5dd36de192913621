using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Item counts by id, kept in the order they were first added.
/// </summary>
public class Inventory : IEnumerable<Inventory.Entry>
{
    public class Entry
    {
        public string ID;
        public int Count;
    }

    List<Entry> items = new List<Entry>();

    /// <summary>
    /// Reads 0 for an id never added; setting an unknown id adds it.
    /// </summary>
    public int this[string id]
    {
        get
        {
            Entry item = Find(id);
            return item == null ? 0 : item.Count;
        }
        set
        {
            Entry item = Find(id);
            if (item == null)
            {
                item = new Entry();
                item.ID = id;
                items.Add(item);
            }
            item.Count = value;
        }
    }

    Entry Find(string id)
    {
        foreach (Entry item in items)
        {
            if (item.ID == id)
            {
                return item;
            }
        }
        return null;
    }

    public void Add(string id, int count)
    {
        this[id] += count;
    }

    public void Clear()
    {
        items.Clear();
    }

    public IEnumerator<Entry> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
