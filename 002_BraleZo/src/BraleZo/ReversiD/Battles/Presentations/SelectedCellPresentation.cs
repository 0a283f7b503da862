/*
 * Keeps one shared selected-cell marker that is created once and then moved onto whichever board
 * cell is chosen. Show and Hide do nothing before Initialize, while ChangeLocation and Transform
 * need Initialize to have run.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Views;
using UnityEngine;


namespace BraleZo.ReversiD.Battles.Presentations
{
    public static class SelectedCellPresentation
    {
        public static void Initialize()
        {
            // Repeat calls keep the existing marker, and a new marker starts hidden.
            if (_selected != null) { return; }
            _selected = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.selectedCell);
            Hide();
        }
        private static GameObject _selected;

        public static Transform Transform { get { return _selected.transform; } }

        public static void ChangeLocation(ILocation loc)
        {
            var transform = _selected.transform;
            var cell = GameBoardView.Instance.GetCellByLocation(loc);
            // The marker becomes a child of the cell, so its local offset, rotation and scale are
            // measured against that cell and it moves with it.
            transform.parent = cell.transform;
            transform.localPosition = new Vector3(0f, 1.03f, 0f);
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static void Show()
        {
            if (_selected == null) { return; }
            _selected.SetActive(true);
        }

        public static void Hide()
        {
            if (_selected == null) { return; }
            _selected.SetActive(false);
        }

    }
}
