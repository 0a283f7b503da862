/*
 * Wraps one enumerator so it can be used in foreach. Both GetEnumerator methods hand out that same
 * instance, so the items can be walked only once. The enumerable constructor calls GetEnumerator
 * immediately.
 */
using System.Collections.Generic;

/// <summary>
/// IEnumeratorからGetEnumratorでIEnumeratorを返すラッパークラス
/// foreachで回すとGetEnumateorに渡したIEnumeratorのCurrentが帰ってくる
/// </summary>
public class Iterator<T> : System.Collections.IEnumerable, IEnumerable<T>
{
    System.Collections.Generic.IEnumerator<T> m_iterator;

    public Iterator(System.Collections.Generic.IEnumerator<T> iter)
    {
        m_iterator = iter;
    }

    public Iterator(System.Collections.Generic.IEnumerable<T> enumerable)
    {
        m_iterator = enumerable.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return m_iterator;
    }

    public System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
        return m_iterator;
    }
}
