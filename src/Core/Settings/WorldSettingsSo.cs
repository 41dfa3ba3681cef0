/*
 * Editor asset of tuning values grouped under inspector headers: player collision size, base
 * movement, jump and gravity, sprint, camera, trail, map scene and game rules. The field
 * initializers are only the starting values for a new asset; the values saved on the asset are the
 * ones read at runtime. Code that reads these fields gets whatever is set on the asset, with no
 * clamping or checking done here.
 */
using UnityEngine;

namespace Core.Settings
{
    [CreateAssetMenu(fileName = "WorldSettings", menuName = "Settings/World Settings")]
    public class WorldSettingsSo : ScriptableObject
    {
        public Material trailMaterial;
        public GameObject ghostPrefab;
        
        [Header("Collision Settings")] 
        public float playerRadius = 0.3f;
        public float playerHeight = 2.0f;

        [Header("Base Movement")] 
        public float maxSpeed = 8;
        public float acceleration = 50;
        public float tiltSpeed = 10;
        public float airTiltSpeed = 2;

        [Header("Jump & Physics")] 
        public float minJumpHeight = 1.0f;
        public float maxJumpHeight = 3.0f;
        public float gravity = 25;
        public float fallMultiplier = 1.4f;
        public float coyoteTime = 0.2f;

        [Header("Sprint Settings")] 
        public float maxSprintMod = 2f;
        public float sprintAcceleration = 2;
        public float sprintDeceleration = 10;

        [Header("Camera")] 
        public float camAcceleration = 100;
        /// <summary>
        /// The pitch limits default to -89 and 89, inside the range of ±90.
        /// </summary>
        public float pitchMin = -89f; 
        public float pitchMax = 89f;
        
        [Header("Trail")] 
        public float segmentSpacing = 0.5f;
        public float trailWidth = 0.2f;
        public float trailHeight = 2f;
        public float activationDelay = 0.5f;
        
        [Header("Map")]
        public string sceneName = "TestMap";

        [Header("Game")]
        public int loopsCount = 5;
        public int pickUpsForLoop = 3;
        public float loopTime = 20f;
        public float invincibleTime = 1.5f;
    }
}
