/*
 * Two exception types for the battle board, one named for positions outside the board and one for
 * cells that cannot be used; each only passes its message and inner exception on to
 * System.Exception.
 */
using System;

namespace BraleZo.ReversiD.Battles.Models
{
    public class GameBoardOverRangeException : System.Exception
    {
        public GameBoardOverRangeException() { }
        public GameBoardOverRangeException(string message) : base(message) { }
        public GameBoardOverRangeException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class GameBoardUnavailableCellException : System.Exception
    {
        public GameBoardUnavailableCellException() { }
        public GameBoardUnavailableCellException(string message) : base(message) { }
        public GameBoardUnavailableCellException(string message, System.Exception inner) : base(message, inner) { }
    }
}
