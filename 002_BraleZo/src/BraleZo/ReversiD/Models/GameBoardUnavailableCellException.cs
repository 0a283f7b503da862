/*
 * A plain Exception subclass with no members of its own; its three constructors forward an
 * optional message and inner exception to Exception.
 */
using System;
namespace BraleZo.ReversiD.Models
{
    public class GameBoardUnavailableCellException : Exception
    {
        public GameBoardUnavailableCellException() {
        }

        public GameBoardUnavailableCellException(string message) : base(message) {
        }

        public GameBoardUnavailableCellException(string message, Exception inner) : base(message, inner) {
        }
    }
}
