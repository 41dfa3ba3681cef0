using UnityEngine;

namespace GameScene.CompasSystem
{
    /// <summary>
    /// Holds the compass arrow that CompasService turns; it gets no injection.
    /// </summary>
    public class CompasView : MonoBehaviour
    {
        public Transform arrow;
    }
}
