/*
 * Lays out a flat item array as a row-major bingo grid and reports which rows, columns and
 * diagonals are complete. The constructor subscribes to each item's OnCompleted. When an item
 * completes, the lines through its cell are checked and OnLineCompleted is raised once for each
 * complete line. BingoLine holds a snapshot array of items on one axis and reads their current
 * completion on demand. Diagonals exist only when Width equals Height.
 */
using System.Collections.Generic;

public class BingoCard<T> where T : BingoCard.IBingoItem
{
    public int Width { get; private set; }
    public int Height { get; private set; }
    public IEnumerable<T> Items { get { return itemArray; } }
    public int ItemCount { get { return itemArray.Length; } }

    private T[] itemArray;

    /// <summary>
    /// itemArray를 { 1, 2, 3, 4, 5, 6, 7, 8, 9 } 순서로 넣었을 때.
    /// 
    /// 이를 Width = 3, Height = 3으로 풀었을 때
    /// 1 2 3
    /// 4 5 6
    /// 7 8 9 의 형식으로 나오는 빙고판이 생성되고
    /// 
    /// Width = 4, Height = 3으로 풀었을 때
    /// 1 2 3 4
    /// 5 6 7 8
    /// 9 0 0 0
    /// 와 같은 형식으로 나오는 빙고판이 생성된다.
    /// </summary>
    public BingoCard(int width, int height, T[] itemArray)
    {
        Width = width;
        Height = height;
        // The grid always has exactly width * height cells, whatever the length of the passed
        // array. Extra input items are ignored, and missing ones stay default, which is null for
        // reference types.
        this.itemArray = new T[width * height];
        for (int i = 0; i < this.itemArray.Length; ++i)
        {
            if (itemArray.HasIndex(i))
            {
                this.itemArray[i] = itemArray[i];
                // Only items actually placed get the handler, so default cells never raise
                // completion.
                this.itemArray[i].OnCompleted += ItemCompletedHandler;
            }
        }
    }

    public event System.Action<BingoLine> OnLineCompleted;

    private void ItemCompletedHandler(BingoCard.IBingoItem item)
    {
        // Only lines through the completed item's cell are checked, so lines completed earlier are
        // not reported again unless they pass through this cell.
        var lines = GetCompletedLines(item.ItemIndex);

        if (OnLineCompleted != null)
        {
            for (int i = 0; i < lines.Length; ++i)
            {
                OnLineCompleted(lines[i]);
            }
        }
    }

    public T GetItem(int index)
    {
        if (itemArray.HasIndex(index))
            return itemArray[index];

        return default(T);
    }

    public T GetItem(int rowIndex, int columnIndex)
    {
        // Row-major index: in a 4-wide grid, row 1 column 2 is 1 * 4 + 2 = 6.
        return GetItem(rowIndex * Width + columnIndex);
    }

    public BingoLine GetBingoLine(BingoCard.LineAxis axis, int lineIndex)
    {
        switch (axis)
        {
            case BingoCard.LineAxis.Vertical:
                // The first switch only checks the index against the axis; axes it does not know
                // return the empty line.
                if (lineIndex >= Width)
                    throw new System.IndexOutOfRangeException();
                break;
            case BingoCard.LineAxis.Horizontal:
                if (lineIndex >= Height)
                    throw new System.IndexOutOfRangeException();
                break;
            case BingoCard.LineAxis.DiagonalTopLeft:
            case BingoCard.LineAxis.DiagonalTopRight:
                // Diagonals only exist on square grids; lineIndex is not used for them.
                if (Width != Height)
                    throw new System.IndexOutOfRangeException();

                break;
            default:
                return new BingoLine();
        }

        T[] items;

        switch (axis)
        {
            case BingoCard.LineAxis.Horizontal:
                items = new T[Width];
                for (int x = 0; x < items.Length; ++x)
                {
                    items[x] = GetItem(lineIndex * Width + x);
                }
                break;
            case BingoCard.LineAxis.Vertical:
                items = new T[Height];
                for (int y = 0; y < items.Length; ++y)
                {
                    items[y] = GetItem(y * Width + lineIndex);
                }
                break;
            case BingoCard.LineAxis.DiagonalTopLeft:
                items = new T[Width];
                for (int i = 0; i < items.Length; ++i)
                {
                    // Steps by Width + 1 from the top-left corner: in a 3x3 grid, cells 0, 4 and
                    // 8.
                    items[i] = GetItem(i * (Width + 1));
                }
                break;
            case BingoCard.LineAxis.DiagonalTopRight:
                items = new T[Width];
                for (int i = 0; i < items.Length; ++i)
                {
                    // Steps by Width - 1 from the top-right corner: in a 3x3 grid, cells 2, 4 and
                    // 6.
                    items[i] = GetItem((i + 1) * (Width - 1));
                }
                break;
            default:
                return new BingoLine();
        }
        return new BingoLine(axis, lineIndex, items);
    }

    public BingoLine GetBingoLine(BingoCard.LineAxis axis, T item)
    {
        int index = item.ItemIndex;
        int rowIndex = index / Width;
        // Column is the remainder after whole rows: index 7 in a 3-wide grid gives row 2, column
        // 1.
        int columnIndex = index - rowIndex * Width;

        // For diagonal axes lineIndex stays 0, which is the only value the diagonals use.
        int lineIndex = 0;
        switch (axis)
        {
            case BingoCard.LineAxis.Horizontal:
                lineIndex = rowIndex;
                break;
            case BingoCard.LineAxis.Vertical:
                lineIndex = columnIndex;
                break;
        }
        return GetBingoLine(axis, lineIndex);
    }

    public BingoLine[] GetCompletedLines(int itemIndex)
    {
        // An index outside the grid gives an empty array instead of an exception.
        if (itemArray.HasIndex(itemIndex) == false)
            return new BingoLine[0];

        int rowIndex = itemIndex / Width;
        int columnIndex = itemIndex - rowIndex * Width;

        var bingoLineList = new List<BingoLine>();
        var bingoHorLine = GetBingoLine(BingoCard.LineAxis.Horizontal, rowIndex);
        if (bingoHorLine.IsCompleted)
            bingoLineList.Add(bingoHorLine);

        var bingoVerLine = GetBingoLine(BingoCard.LineAxis.Vertical, columnIndex);
        if (bingoVerLine.IsCompleted)
            bingoLineList.Add(bingoVerLine);

        // The square check comes before the diagonal tests, so non-square grids never ask for a
        // diagonal, which would throw.
        if (Width == Height && CheckIsTopLeftDiagonalItem(rowIndex, columnIndex))
        {
            var bingoLTLine = GetBingoLine(BingoCard.LineAxis.DiagonalTopLeft, 0);
            if (bingoLTLine.IsCompleted)
                bingoLineList.Add(bingoLTLine);
        }

        if (Width == Height && CheckIsTopRightDiagonalItem(rowIndex, columnIndex))
        {
            var bingoRTLine = GetBingoLine(BingoCard.LineAxis.DiagonalTopRight, 0);
            if (bingoRTLine.IsCompleted)
                bingoLineList.Add(bingoRTLine);
        }

        return bingoLineList.ToArray();
    }

    public BingoLine[] GetAllBingoLines()
    {
        // Rows plus columns, plus two diagonals on square grids: 3x3 gives 8 lines, 4x3 gives 7.
        BingoLine[] lines = new BingoLine[Width + Height + (Width == Height ? 2 : 0)];
        
        int i = 0;

        for (int y = 0; y < Height; ++y)
        {
            lines[i++] = GetBingoLine(BingoCard.LineAxis.Horizontal, y);
        }

        for (int x = 0; x < Width; ++x)
        {
            lines[i++] = GetBingoLine(BingoCard.LineAxis.Vertical, x);
        }

        if (Width == Height)
        {
            lines[i++] = GetBingoLine(BingoCard.LineAxis.DiagonalTopLeft, 0);
            lines[i++] = GetBingoLine(BingoCard.LineAxis.DiagonalTopRight, 0);
        }

        return lines;
    }

    

    private bool CheckIsTopLeftDiagonalItem(int rowIndex, int columnIndex)
    {
        return rowIndex == columnIndex;
    }

    private bool CheckIsTopRightDiagonalItem(int rowIndex, int columnIndex)
    {
        // Anti-diagonal cells have row + column equal to Width - 1: in a 3x3 grid, (0,2), (1,1)
        // and (2,0).
        return rowIndex + columnIndex == Width - 1;
    }

    public class BingoLine
    {
        public int LineIndex { get; private set; }
        public BingoCard.LineAxis Axis { get; private set; }

        public bool IsCompleted 
        { 
            get 
            {
                for (int i = 0; i < items.Length; ++i)
                {
                    // An empty cell counts as incomplete, so a line containing a default cell
                    // never completes.
                    if (items[i] == null || items[i].IsCompleted == false)
                        return false;
                }

                return true;
            } 
        }

        public IEnumerable<T> LineItems { get { return items; } }

        public int Length { get { return items.Length; } }

        private T[] items;

        /// <summary>
        /// The empty line has axis None, index -1 and no items, so the IsCompleted loop finds
        /// nothing to reject and returns true.
        /// </summary>
        public BingoLine() : this(BingoCard.LineAxis.None, -1, new T[0])
        {

        }

        public BingoLine(BingoCard.LineAxis axis, int index, T[] items)
        {
            Axis = axis;
            LineIndex = index;
            this.items = items;
        }
    }
}
