/// <summary>
/// Intrusive tree node: T derives from GrEmbeddedTree&lt;T&gt;, and each node links to its parent,
/// its first and last child and both siblings, so children form a doubly linked list that
/// addChildToEnd and removeFromParent update in constant time.
/// </summary>
public class GrEmbeddedTree<T>
where T : GrEmbeddedTree<T>
{
    private T mParent;
    private T mFirstChild;
    private T mLastChild;
    private T mPrevSibling;
    private T mNextSibling;

    public GrEmbeddedTree()
    {
        mParent = null;
        mFirstChild = null;
        mLastChild = null;
        mPrevSibling = null;
        mNextSibling = null;
    }

    ~GrEmbeddedTree()
    {
    }

    public T getParent()
    {
        return mParent;
    }
    
    public T getFirstChild()
    {
        return mFirstChild;
    }
    
    public T getLastChild()
    {
        return mLastChild;
    }

    public T getPrevSibling()
    {
        return mPrevSibling;
    }
    
    public T getNextSibling()
    {
        return mNextSibling;
    }
    
    public void addChildToEnd(T child)
    {
        if (mLastChild != null) {
            mLastChild.mNextSibling = child;
        } else {
            mFirstChild = child;
        }
        
        // The child's own next-sibling link is left as it is, so the child should arrive detached
        // from any other tree.
        child.mPrevSibling = mLastChild;
        mLastChild = child;
        
        child.mParent = (T)this;
    }
    
    public void removeFromParent()
    {
        if (mParent == null)
            return;

        T prev = mPrevSibling;
        T next = mNextSibling;

        // At either end of the list, the parent's first or last link is moved instead; the node
        // keeps its own children.
        if (prev != null) {
            prev.mNextSibling = next;
        } else {
            mParent.mFirstChild = next;
        }

        if (next != null) {
            next.mPrevSibling = prev;
        } else {
            mParent.mLastChild = prev;
        }

        mParent = null;
        mPrevSibling = null;
        mNextSibling = null;
    }
}
