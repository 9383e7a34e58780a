// Stand-in for the Particle2DUGUI plugin (uGUI particles): Play records the GameObject's name in EngineHost.Particles; nothing is drawn.
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    public void Play() { EngineHost.Particles.Add(gameObject.name); }

    public void Stop() { }
}
