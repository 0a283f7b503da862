/*
 * Adds nothing to Exception beyond the usual empty, message, and message-with-inner constructors,
 * each passing straight to the base.
 */
using System;
namespace BraleZo.ReversiD.Models
{
    public class GameBoardOverRangeException : Exception
    {
        public GameBoardOverRangeException() {
        }

        public GameBoardOverRangeException(string message) : base(message) {
        }

        public GameBoardOverRangeException(string message, Exception inner) : base(message, inner) {
        }
    }
}
