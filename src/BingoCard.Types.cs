using System;

/// <summary>
/// The names BingoCard&lt;T&gt; shares whatever its item type: what an item of a card must offer, and
/// the axes a line of a card can run along.
/// </summary>
public static class BingoCard
{
    /// <summary>An item placed on a card: its place on the card and whether it is done.</summary>
    public interface IBingoItem
    {
        /// <summary>Index of the item on its card, row by row from the top left.</summary>
        int ItemIndex { get; }

        bool IsCompleted { get; }

        /// <summary>Raised by the item once it becomes completed.</summary>
        event Action<IBingoItem> OnCompleted;
    }

    public enum LineAxis
    {
        None,
        Horizontal,
        Vertical,
        DiagonalTopLeft,
        DiagonalTopRight,
    }
}
