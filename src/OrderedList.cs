/*
 * Keeps values in a linked list sorted by ascending integer priority, with equal priorities kept
 * in the order they were added. By default AddValue and Remove only queue a change in
 * changesToApply. Nothing in the list moves until ApplyPendingChanges replays the queue in order;
 * with bufferChanges off, they act at once. Without allowDuplicates, adding a value that
 * Utils.GenericCompare matches anywhere in the list is ignored, and Remove deletes the first
 * match. With allowDuplicates, Remove deletes every match. Both ignore null values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//changes can be done while enumerating
public class OrderedList<T> : IEnumerable<T>
{
    /// <summary>
    /// One queued operation; a slot with actual set to false is empty and marks the end of the
    /// queue.
    /// </summary>
    struct BufferedChange
    {
        public bool actual;
        public ChangeType type;
        public int priority;
        public T val;
    }

    enum ChangeType
    {
        Add,
        Remove
    }

    LinkedList<KeyValuePair<int, T>> list = new LinkedList<KeyValuePair<int, T>>();
    int defaultPriority = 0;
    bool allowDuplicates = false;
    bool bufferChanges = true;
    /// <summary>
    /// Queue slots are kept between batches: ApplyPendingChanges clears them but does not remove
    /// them, so later changes reuse the slots instead of growing the list.
    /// </summary>
    List<BufferedChange> changesToApply;
    /// <summary>
    /// Index of the next slot to write; every slot before it holds a queued change.
    /// </summary>
    int firstEmptyChange = 0;

    public OrderedList()
        : this(0, false)
    {
    }

    public OrderedList(int defaultPriority)
        : this(defaultPriority, false)
    {
    }

    public OrderedList(bool allowDuplicates)
        : this(0, allowDuplicates)
    {
    }

    /// <summary>
    /// bufferChanges defaults to true, and the queue starts with room for 100 changes.
    /// </summary>
    public OrderedList(int defaultPriority, bool allowDuplicates, bool bufferChanges = true)
    {
        this.defaultPriority = defaultPriority;
        this.allowDuplicates = allowDuplicates;
        this.bufferChanges = bufferChanges;
        changesToApply = new List<BufferedChange>(100);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void AddValue(T val)
    {
        AddValueWithPriority(val, defaultPriority);
    }

    public void AddValueWithPriority(T val, int priority)
    {
        if (val == null)
            return;

        if (bufferChanges)
        {
            AddPendingChange(ChangeType.Add, val, priority);
        }
        else
        {
            ActualAddValue(val, priority);
        }
    }

    public void Remove(T val)
    {
        if (val == null)
            return;

        if (bufferChanges)
        {
            AddPendingChange(ChangeType.Remove, val);
        }
        else
        {
            ActualRemove(val);
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return GetIncrEnumerator();
    }

    /// <summary>
    /// Walks from First, so values come out in ascending priority; GetDecrEnumerator walks from
    /// Last to give descending order.
    /// </summary>
    public IEnumerator<T> GetIncrEnumerator()
    {
        LinkedListNode<KeyValuePair<int, T>> currentNode = list.First;
        while (currentNode != null)
        {
            yield return currentNode.Value.Value;
            currentNode = currentNode.Next;
        }
    }

    public IEnumerator<T> GetDecrEnumerator()
    {
        LinkedListNode<KeyValuePair<int, T>> currentNode = list.Last;
        while (currentNode != null)
        {
            yield return currentNode.Value.Value;
            currentNode = currentNode.Previous;
        }
    }

    /// <summary>
    /// Copies the values in ascending priority into a new List, which later changes to this
    /// OrderedList do not alter.
    /// </summary>
    public List<T> GetClonedList()
    {
        List<T> res = new List<T>();
        for (LinkedListNode<KeyValuePair<int, T>> currentNode = list.First; currentNode != null; currentNode = currentNode.Next)
        {
            res.Add(currentNode.Value.Value);
        }
        return res;
    }

    /// <summary>
    /// Replays queued changes in the order they were made, so an Add followed by a Remove of the
    /// same value leaves it absent; the loop stops at the first empty slot.
    /// </summary>
    public void ApplyPendingChanges()
    {
        for (int i = 0; i < changesToApply.Count; i++)
        {
            if (!changesToApply[i].actual)
                break;

            switch (changesToApply[i].type)
            {
                case ChangeType.Add:
                    {
                        ActualAddValue(changesToApply[i].val, changesToApply[i].priority);
                        break;
                    }
                case ChangeType.Remove:
                    {
                        ActualRemove(changesToApply[i].val);
                        break;
                    }
                default:
                    {
                        Debug.LogError("Unsupported ChangeType!");
                        break;
                    }
            }
            // Each replayed slot is reset to empty so the queue can be reused from index 0.
            changesToApply[i] = new BufferedChange();
        }

        firstEmptyChange = 0;
    }

    void AddPendingChange(ChangeType type, T val, int priority = 0)
    {
        // Writes into the slot at firstEmptyChange and appends a new slot when that index is at
        // the end. For example, after three queued changes Count is 3 and firstEmptyChange is 3,
        // so a slot is added. After ApplyPendingChanges, firstEmptyChange is 0 and slot 0 is
        // reused.
        int changeToWriteTo = firstEmptyChange;
        if (changeToWriteTo > changesToApply.Count)
        {
            Debug.LogError("changeToWriteTo > changesToApply.Count");
            changeToWriteTo = changesToApply.Count;
        }

        // If the target slot still holds a queued change, the new change is appended at the end
        // instead of overwriting it.
        if (changeToWriteTo == changesToApply.Count || changesToApply[changeToWriteTo].actual)
        {
            if (changeToWriteTo < changesToApply.Count)
            {
                changeToWriteTo = changesToApply.Count;
                Debug.LogWarning("changeToWriteTo points to an actual change!");
            }
            changesToApply.Add(new BufferedChange());
        }

        changesToApply[changeToWriteTo] = new BufferedChange()
        {
            actual = true,
            type = type,
            priority = priority,
            val = val
        };

        firstEmptyChange = changeToWriteTo + 1;
    }

    void ActualAddValue(T val, int priority)
    {
        LinkedListNode<KeyValuePair<int, T>> insertBeforeNode = new LinkedListNode<KeyValuePair<int, T>>(new KeyValuePair<int, T>(priority, val));
        LinkedListNode<KeyValuePair<int, T>> insertAfterNode = null;

        // Finds the first node with a strictly greater priority, so the new node lands after all
        // equal priorities. For example, priorities 0, 0, 5 plus a new 0 give 0, 0, 0, 5. With
        // allowDuplicates the scan stops there; otherwise it goes on over the whole list looking
        // for an equal value.
        for (LinkedListNode<KeyValuePair<int, T>> currentNode = list.First; currentNode != null; currentNode = currentNode.Next)
        {
            if (currentNode.Value.Key > priority && insertAfterNode == null)
            {
                insertAfterNode = currentNode;
                if (allowDuplicates)
                    break;
            }
            if (!allowDuplicates)
            {
                if (Utils.GenericCompare(currentNode.Value.Value, val))
                {
                    // An equal value is ignored whatever its priority, so adding an existing value
                    // again cannot change its priority.
                    return;
                }
            }
        }
        // No greater priority was found, so the value goes at the end.
        if (insertAfterNode == null)
        {
            list.AddLast(insertBeforeNode);
        }
        else
        {
            list.AddBefore(insertAfterNode, insertBeforeNode);
        }
    }

    void ActualRemove(T val)
    {
        LinkedListNode<KeyValuePair<int, T>> currNode = list.First;
        while (currNode != null)
        {
            LinkedListNode<KeyValuePair<int, T>> nodeToRemove = currNode;
            // Moves to the next node before removing the current one, so the walk continues from a
            // node that is still in the list.
            currNode = currNode.Next;
            if (Utils.GenericCompare(nodeToRemove.Value.Value, val))
            {
                list.Remove(nodeToRemove);
                if (!allowDuplicates)
                    break;
            }
        }
    }
}
