/*
 * Inspector data for one named environment: road, crossroad, trap and decoration prefabs, light
 * values, and proxies that pair a target string with a road model. LevelController builds one pool
 * set per Name.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    [Serializable]
    public class EnvironmentProxy
    {
        public string Target;
        public RoadModel Proxy;
    }

    [Serializable]
    public class EnvironmentSetup
    {
        public string Name;
        public float LightIntensity;

        public GameObject[] Roads;
        public GameObject[] CrossRoads;
        public GameObject[] Traps;
        public int[] WallLightIndexes;

        public Color[] LightColors;
        public GameObject[] RoadDecorations;
        public GameObject[] WallDecorations;

        public EnvironmentProxy[] Proxies;
    }
}
