/*
 * Controls a side menu with an animated main panel and two sub-panels, draw and mandala, which are
 * shown and hidden by toggling their object lists. The main panel is driven by expand and collapse
 * animator triggers and is collapsed when this component is disabled. Opening one sub-panel closes
 * the other if it is open, and each sub-panel toggle also flips the matching drawing mode in the
 * game manager, so panel state and drawing mode change together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SideOptionsSlider : MonoBehaviour
{
    private enum PanelState
    {
        Closed,
        Open
    }

    [SerializeField]
    private List<GameObject> _drawPanelObjects;
    [SerializeField]
    private List<GameObject> _mandalaPanelObjects;

    private const string EXPAND = "expand";
    private const string COLLAPSE = "collapse";

    /// <summary>
    /// Tracked here rather than read from the animator, so each value must match the last trigger
    /// sent.
    /// </summary>
    private PanelState _currentMainPanelState;
    private PanelState _currentDrawPanelState;
    private PanelState _currentMandalaPanelState;

    private Animator _animator;

    private GameManager _gameManager;

    private void Start()
    {
        _animator = GetComponent<Animator>();
        _currentMainPanelState = PanelState.Closed;

        _currentDrawPanelState = PanelState.Closed;
        foreach (var t in _drawPanelObjects)
        {
            t.SetActive(false);
        }

        _currentMandalaPanelState = PanelState.Closed;
        foreach (var t in _mandalaPanelObjects)
        {
            t.SetActive(false);
        }

        _gameManager = GameManager.current;
    }

    /// <summary>
    /// Resets the tracked state to Closed on disable so the next toggle sends expand.
    /// </summary>
    private void OnDisable()
    {
        if (_currentMainPanelState == PanelState.Open)
        {
            _animator.SetTrigger(COLLAPSE);
            _currentMainPanelState = PanelState.Closed;
        }
    }

    public void TriggerMainPanelAnimation()
    {
        // Does nothing before Start has fetched the animator, or when this object has no Animator.
        if (_animator != null)
        {
            switch (_currentMainPanelState)
            {
                case PanelState.Closed:
                    _animator.SetTrigger(EXPAND);
                    _currentMainPanelState = PanelState.Open;
                    break;
                case PanelState.Open:
                    _animator.SetTrigger(COLLAPSE);
                    _currentMainPanelState = PanelState.Closed;
                    break;
            }
        }
    }

    public void TriggerDrawPanel()
    {
        switch (_currentDrawPanelState)
        {
            case PanelState.Closed:
                foreach (var t in _drawPanelObjects)
                {
                    t.SetActive(true);
                }

                _currentDrawPanelState = PanelState.Open;

                // Example: with mandala open, pressing draw opens draw, then TriggerMandalaPanel
                // takes its Open case, closes mandala and flips mandala mode, then draw mode
                // flips; the nested call cannot loop back because the Open case does not call
                // TriggerDrawPanel.
                if (_currentMandalaPanelState == PanelState.Open)
                {
                    TriggerMandalaPanel();
                }

                break;
            case PanelState.Open:
                foreach (var t in _drawPanelObjects)
                {
                    t.SetActive(false);
                }

                _currentDrawPanelState = PanelState.Closed;
                break;
        }
        // Runs for both opening and closing, so draw mode flips each time this panel changes
        // state.
        _gameManager.ToggleLineDrawMode();
    }

    public void TriggerMandalaPanel()
    {
        switch (_currentMandalaPanelState)
        {
            case PanelState.Closed:
                foreach (var t in _mandalaPanelObjects)
                {
                    t.SetActive(true);
                }

                _currentMandalaPanelState = PanelState.Open;

                // Mirrors the draw case: an open draw panel is closed through TriggerDrawPanel,
                // which also flips draw mode.
                if (_currentDrawPanelState == PanelState.Open)
                {
                    TriggerDrawPanel();
                }

                break;
            case PanelState.Open:
                foreach (var t in _mandalaPanelObjects)
                {
                    t.SetActive(false);
                }

                _currentMandalaPanelState = PanelState.Closed;
                break;
        }
        _gameManager.ToggleMandalaDrawMode();
    }
}
