/*
 * Battle state contract: switch by State value, start, per-frame update, debug GUI.
 */
namespace BraleZo.ReversiD.Models
{
    public interface IBattleState
    {
        void ChangeState(State stateType);

        void Start();

        void Update();

        void DrawMockGUI();
    }
}
