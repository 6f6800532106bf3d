using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AIManager
{
    public bool showDebugPanel;

    public const int TICKS_PER_DECISION_CALC = 5;

    private const int TICKS_PER_SUPPLY_CALC = 1;

    private int decisionCounter;

    private int supplyCounter;

    public const int NUMBER_OF_PAGES = 4;

    [HideInInspector]
    public int page;

    private List<AI> ais
    {
        get
        {
            return Backbone.instance.currentGame.ais;
        }
    }

    /// <summary>
    /// Initialise with a tickmanager so the AI is updated on those ticks. Currently decisions happen every 5 ticks because it's a heavier function.
    /// </summary>
    public void Init(TickManager tm)
    {
        decisionCounter = 0;
        supplyCounter = 0;
        // The tick callbacks only count ticks. The heavy work starts later from ManualUpdate so
        // that it can run as coroutines.
        tm.AddActionOnMovement(delegate
        {
            decisionCounter++;
        }, TickManager.Order.LAST);
        tm.AddActionOnProduction(delegate
        {
            supplyCounter++;
        }, TickManager.Order.LAST);
    }

    /// <summary>
    /// Called by a Behaviour (gameObject which is enabled). Coroutines cannot be run by a contained class.
    /// </summary>
    public void ManualUpdate()
    {
        // The counter is reset each time it reaches the target, and a count past the target (several
        // ticks in one frame) still runs the update.
        if (decisionCounter >= TICKS_PER_DECISION_CALC)
        {
            Backbone.instance.StartCoroutine(DecisionUpdateAsync());
            decisionCounter = 0;
        }
        if (supplyCounter >= TICKS_PER_SUPPLY_CALC)
        {
            Backbone.instance.StartCoroutine(SupplyUpdateAsync());
            supplyCounter = 0;
        }
    }

    /// <summary>
    /// Waits four frames, then runs one AI per frame, so the decision cost is spread over several
    /// frames instead of landing on one.
    /// </summary>
    private IEnumerator DecisionUpdateAsync()
    {
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        if (ais != null)
        {
            foreach (AI item in ais)
            {
                item.DecisionUpdate();
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs one AI per frame, starting one frame after the production tick.
    /// </summary>
    private IEnumerator SupplyUpdateAsync()
    {
        yield return null;
        if (ais != null)
        {
            foreach (AI item in ais)
            {
                item.SupplyUpdate();
                yield return null;
            }
        }
    }

    public void DrawGUI()
    {
        if (showDebugPanel)
        {
            int width = (int)Backbone.instance.screenWidth;
            int height = (int)Backbone.instance.screenHeight;
            int x = 0;
            int y = 0;
            GUI.Box(new Rect(x, y, width, height), string.Empty);
            GUI.Label(new Rect(x += 20, y += 30, width, 30f), "AI Panel - F3 to turn off");
            GUI.Label(new Rect(x += 20, y += 30, width, 30f), "Current tickNumber " + Backbone.instance.tickManager.tickNumber);
            if (ais != null)
            {
                // Each AI has four debug pages. For example, page 6 shows AI 1, sub-page 2.
                int aiIndex = page / NUMBER_OF_PAGES;
                ais[aiIndex].DrawGUI(x, y, width, height, page - aiIndex * NUMBER_OF_PAGES);
            }
        }
    }

    public int GetNumberOfAis()
    {
        if (ais != null)
        {
            return ais.Count;
        }
        return 0;
    }
}
