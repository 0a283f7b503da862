/*
 * Event argument that hands a parsed tutorial reward to listeners; the reward is set once in the
 * constructor and cannot be replaced from outside.
 */
using BraleZo.ReversiD;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Events
{
    public class TutorialRewardEventArgs : AppEventArgs
    {
        public TutorialRewardEventArgs(ImmutableTutorialRewardModel reward)
        {
            TutorialReward = reward;
        }
        
        public ImmutableTutorialRewardModel TutorialReward { get; private set; }
    }
}
