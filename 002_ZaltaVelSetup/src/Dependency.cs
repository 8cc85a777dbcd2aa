/*
 * Pairs a required package name with its per-platform installer entries, kept in the order given
 * to the constructor; ToString yields only the name.
 */
using System.Collections.Generic;

namespace ZaltaVel.Setup
{
    public class Dependency
    {
        public string Name;

        public List<DependencyPlatform> Platforms = new List<DependencyPlatform>();

        public Dependency(string name, params DependencyPlatform[] platforms)
        {
            this.Name = name;
            this.Platforms.AddRange(platforms);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
