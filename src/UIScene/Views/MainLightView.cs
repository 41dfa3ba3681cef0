/*
 * Widens a spotlight's cone to lightRange when SetCool is called with true; false leaves the angle
 * untouched. Start replaces any inspector-assigned light with this object's own Light.
 */
using UnityEngine;

namespace UIScene.Views
{
    public class MainLightView : MonoBehaviour
    {
        public Light spotLight;
        public float lightRange = 170f;

        public void Start()
        {
            spotLight = GetComponent<Light>();
        }

        public void SetCool(bool isCool)
        {
            if (!isCool)
            {
                return;
            }

            if (spotLight && spotLight.type == LightType.Spot)
            {
                spotLight.spotAngle = lightRange;
            }
        }
    }
}
