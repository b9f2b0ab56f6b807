/*
 * Base node of the fragment tree. Each node owns an ordered child list, and its Text is built
 * fresh from the children's text on every read, so edits to children show up at once. Writing Text
 * throws unless a subtype overrides it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SelraTix.AppDeployToolkit;

public abstract class CompositeTextFragment(int depth)
    : ITextFragment
{
    public virtual List<ITextFragment> Children { get; } = [];

    public virtual string Text
    {
        get
        {
            var stringBuilder = new StringBuilder();

            foreach (ITextFragment fragment in this.Children)
            {
                stringBuilder.Append(fragment.Text);
            }

            return stringBuilder.ToString();
        }
        set => throw new NotSupportedException("Not supported as part of this class.");
    }

    public int Depth { get; } = depth;

    public List<ITextFragment> Flatten
    {
        get
        {
            var list = new List<ITextFragment>();
            foreach (ITextFragment fragment in Children)
            {
                if (fragment is CompositeTextFragment composite)
                {
                    // Recursion keeps only leaves, in document order; the list is new, but it
                    // holds the same leaf objects, so setting a leaf's Text changes the tree.
                    list.AddRange(composite.Flatten);
                }
                else
                {
                    list.Add(fragment);
                }
            }

            return list;
        }
    }
}
