// Stand-in for UnityScript.Lang.UnityRuntimeServices: UnityScript's for-in enumeration (with write-back to lists) and dynamic member reads.
using System.Collections;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object obj)
        {
            if (obj == null)
                return new object[0].GetEnumerator();
            IList list = obj as IList;
            if (list != null)
                return new ListUpdateableEnumerator(list);
            IEnumerable enumerable = obj as IEnumerable;
            if (enumerable != null)
                return enumerable.GetEnumerator();
            IEnumerator enumerator = obj as IEnumerator;
            if (enumerator != null)
                return enumerator;
            throw new System.ArgumentException("Cannot iterate over " + obj.GetType().FullName + ".");
        }

        // Writes the loop variable back into the list being iterated, as UnityScript does for value types.
        public static void Update(IEnumerator e, object newValue)
        {
            ListUpdateableEnumerator updateable = e as ListUpdateableEnumerator;
            if (updateable != null)
                updateable.Update(newValue);
        }

        public static object GetProperty(object target, string name)
        {
            return RuntimeServices.GetProperty(target, name);
        }

        sealed class ListUpdateableEnumerator : IEnumerator
        {
            readonly IList list;
            int index = -1;

            public ListUpdateableEnumerator(IList list)
            {
                this.list = list;
            }

            public object Current
            {
                get { return list[index]; }
            }

            public bool MoveNext()
            {
                index++;
                return index < list.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Update(object newValue)
            {
                if (index < 0 || index >= list.Count || list.IsReadOnly)
                    return;
                object old = list[index];
                if (ReferenceEquals(old, newValue) || (old != null && old.Equals(newValue)))
                    return;
                list[index] = newValue;
            }
        }
    }
}
