/*
 * Declares serializable enums for navigation element kinds, radar and minimap rotation modes,
 * update modes and rotation references, plus a static class of name and version constants and a
 * struct pairing a scene asset with its configuration.
 */
using UnityEngine;

namespace SickscoreGames.HUDNavigationSystem
{
    [System.Serializable]
    public enum NavigationElementType
    { Radar, CompassBar, Indicator, Minimap }

    [System.Serializable]
    public enum RadarModes
    { RotateRadar, RotatePlayer }

    [System.Serializable]
    public enum MinimapModes
    { RotateMinimap, RotatePlayer }

    [System.Serializable]
    public enum _UpdateMode
    { Update, LateUpdate } // for scripting docs

    [System.Serializable]
    public enum _RotationReference
    { Camera, Controller } // for scripting docs

    public static class HNS
    {
        public const string PublisherName = "Sickscore Games";
        public const string Name = "HUD Navigation System";
        public const string Version = "v2.1.0";
    }

    /// <summary>
    /// As a struct, Configuration is copied on assignment, so edits to a copy never reach the
    /// stored value.
    /// </summary>
    [System.Serializable]
    public struct Configuration
    {
        public HNSSceneAsset _Scene;
        public bool _DisabledInScene;

        public HNSSceneConfiguration _Config;
    }
}
