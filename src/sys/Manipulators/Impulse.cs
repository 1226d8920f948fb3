using System;
using System.Linq;
using Bullet.sys;

namespace Bullet.sys.Manipulators
{
    public class Impulse
    {
        float Attack, Sustain, Release, Gain;
        float triggerTime = 0;

        //When you modify this you want to seperate Value, so that you know who has changed it..
        public float Value
        {
            get
            {
                // Linear rise to Gain over Attack seconds, flat Gain for Sustain seconds, then
                // falling toward 0; before any Trigger, triggerTime 0 measures from the start of
                // Time.Total.
                if (delta <= Attack)
                    return Gain * delta / Attack;
                else if (delta <= Attack + Sustain)
                    return Gain;
                else
                    return Math.Max(0,Gain * (1 - (delta - Attack - Sustain) / Release));
                            //clamp the lower value to 0
            }
        }

        float delta { get { return Time.Total - triggerTime; } }

        public Impulse(): this(1,1,1,1) { }

        public Impulse(float gain, float attack, float sustain, float release)
        {
            Attack = attack;
            Sustain = sustain;
            Release = release;
            Gain = gain;
        }

        public void Trigger()
        {
            // Restarts the envelope from its attack phase.
            triggerTime = Time.Total;
        }
    }
}
