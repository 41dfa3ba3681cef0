/*
 * Renders two HUD counters as text, each a current value over a maximum; for example, loops 2 of 5
 * shows "Loops: 2/5".
 */
using UnityEngine;
using TMPro;

namespace GameScene.Views
{
    public class CanvasView : MonoBehaviour
    {
        public TextMeshProUGUI loopsCounter;
        public TextMeshProUGUI thingsCounter;

        public void SetLoopsCounter(int loops, int maxLoops)
        {
            loopsCounter.text = $"Loops: {loops}/{maxLoops}";
        }

        public void SetThingsCounter(int things, int maxThings)
        {
            thingsCounter.text = $"Pivo: {things}/{maxThings}";
        }
    }
}
