/*
 * Exposes a read-write 2D position as a Vector2.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public interface IObject2D
    {
        Vector2 Location { get; set; }

    }
}
