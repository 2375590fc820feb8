// Stand-in for BepInEx, the plug-in loader: the base class and the attributes that the plug-in uses.
using System;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
            this.Version = Version;
        }

        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }
}
