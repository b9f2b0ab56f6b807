// Stand-in for AvalonEdit's document model (the package is not served here): a text buffer with the
// replace operation and change notification the suite uses; each change is recorded on the undo stack.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }

        int Length { get; }

        int EndOffset { get; }
    }

    public class TextDocument
    {
        private string _text = string.Empty;

        public TextDocument()
        {
            UndoStack = new UndoStack();
        }

        public event EventHandler TextChanged;

        public UndoStack UndoStack { get; }

        public string Text
        {
            get => _text;
            set => Replace(0, _text.Length, value ?? throw new ArgumentNullException(nameof(value)));
        }

        public void Replace(ISegment segment, string text)
        {
            if (segment == null)
            {
                throw new ArgumentNullException(nameof(segment));
            }
            Replace(segment.Offset, segment.Length, text);
        }

        public void Replace(int offset, int length, string text)
        {
            if (offset < 0 || length < 0 || offset + length > _text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }
            text ??= string.Empty;
            string removed = _text.Substring(offset, length);
            _text = _text.Substring(0, offset) + text + _text.Substring(offset + length);
            UndoStack.Push(offset, removed, text);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Offset of a 1-based line and column.</summary>
        public int GetOffset(int line, int column)
        {
            int offset = 0;
            for (int current = 1; current < line; current++)
            {
                int next = _text.IndexOf('\n', offset);
                if (next < 0)
                {
                    return _text.Length;
                }
                offset = next + 1;
            }
            return Math.Min(offset + Math.Max(column - 1, 0), _text.Length);
        }
    }

    public sealed class UndoStack
    {
        private readonly List<(int Offset, string Removed, string Inserted)> _changes = new List<(int, string, string)>();

        internal void Push(int offset, string removed, string inserted)
        {
            _changes.Add((offset, removed, inserted));
        }

        /// <summary>Forgets every recorded change, so nothing before this point can be undone.</summary>
        public void ClearAll()
        {
            _changes.Clear();
        }
    }
}
