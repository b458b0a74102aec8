/*
 * Holds the grid squares that make up a drawn shape. Each square has integer grid coordinates and
 * a screen Rectangle used for clicks. The list is kept null rather than empty: RemoveSquare drops
 * it to null when the last square goes and AddSquare recreates it, so every reader tests for null
 * first. The neighbour and extreme-square queries compare grid X and Y only, while HitTest uses
 * each square's pixel rectangle.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class DrawingData : Base
    {

        public string DrawingColor { get; set; }

        public List<DrawingSquare> DrawingSquares { get; set; }

        public override void SetParent(Base parent)
        {
            Parent = parent;
            if (DrawingSquares != null)
            {
                foreach (DrawingSquare drawingSquareAggregate in DrawingSquares)
                {
                    drawingSquareAggregate.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Removing a square that is not in the list leaves it unchanged. Once the list is empty it
        /// becomes null.
        /// </summary>
        public void RemoveSquare(DrawingSquare drawingSquare)
        {
            if (DrawingSquares != null)
            {
                DrawingSquares.Remove(drawingSquare);
                if (DrawingSquares.Count == 0)
                {
                    DrawingSquares = null;
                }
            }
        }

        /// <summary>
        /// There is no duplicate test, so the same square, or two squares on the same grid cell,
        /// can both be added.
        /// </summary>
        public void AddSquare(DrawingSquare drawingSquare)
        {
            if (DrawingSquares == null)
            {
                DrawingSquares = new List<DrawingSquare>();
            }
            DrawingSquares.Add(drawingSquare);
        }

        /// <summary>
        /// Returns the first square in list order whose rectangle contains the point, so where
        /// rectangles overlap the earlier square wins. drawingSquare is null whenever the result is
        /// false.
        /// </summary>
        public bool HitTest(int X, int Y, out DrawingSquare drawingSquare)
        {
            drawingSquare = null;
            if (DrawingSquares != null)
            {
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.HitTest(X, Y))
                    {
                        drawingSquare = drawing;

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a square one grid cell to the left in the same row, e.g. for (3,5) it looks
        /// for (2,5). Only coordinates are compared, so the given square need not be in the list.
        /// </summary>
        public bool HasElementLeft(DrawingSquare drawingSquare)
        {
            if (DrawingSquares != null)
            {
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.X == drawingSquare.X - 1 && drawing.Y == drawingSquare.Y)
                        return true;
                }
            }
            return false;
        }

        public bool HasElementRight(DrawingSquare drawingSquare)
        {
            if (DrawingSquares != null)
            {
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.X == drawingSquare.X + 1 && drawing.Y == drawingSquare.Y)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Above is the cell whose Y is one smaller in the same column; HasElementBelow looks for Y
        /// one larger.
        /// </summary>
        public bool HasElementAbove(DrawingSquare drawingSquare)
        {
            if (DrawingSquares != null)
            {
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.Y == drawingSquare.Y - 1 && drawing.X == drawingSquare.X)
                        return true;
                }
            }
            return false;
        }

        public bool HasElementBelow(DrawingSquare drawingSquare)
        {
            if (DrawingSquares != null)
            {
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.Y == drawingSquare.Y + 1 && drawing.X == drawingSquare.X)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the square with the smallest X. Only a strictly smaller X replaces the current
        /// pick, so ties go to the earlier square: X values 4, 2, 2 give the first square at 2.
        /// Returns null when there are no squares.
        /// </summary>
        public DrawingSquare GetLeftMostElement()
        {
            DrawingSquare ret = null;
            if (DrawingSquares != null && DrawingSquares.Count > 0)
            {
                ret = DrawingSquares[0];
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.X < ret.X)
                        ret = drawing;
                }
            }
            return ret;
        }

        /// <summary>
        /// Same selection by smallest Y, with ties going to the earlier square.
        /// </summary>
        public DrawingSquare GetTopMostPoint()
        {
            DrawingSquare ret = null;
            if (DrawingSquares != null && DrawingSquares.Count > 0)
            {
                ret = DrawingSquares[0];
                foreach (DrawingSquare drawing in DrawingSquares)
                {
                    if (drawing.Y < ret.Y)
                        ret = drawing;
                }
            }
            return ret;
        }
    }
}
