/*
 * Two card lists, self and enemy; struct copies share both lists.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models
{
    public struct CursedPiecesInfo
    {
        public List<ICard> Result_self;
        public List<ICard> Result_enemy;
    }
}
