using System;

namespace Bullet.sys
{
    /// <summary>
    /// Gradient noise in three dimensions, summed over octaves. Get answers values spread around
    /// 0.5, within 0..1.
    /// </summary>
    public class Perlin
    {
        private int[] perm = new int[512];
        private float frequency;
        private float persistence;
        private int octaves;

        /// <param name="seed">Shuffles the lattice, so one seed always gives the same noise.</param>
        /// <param name="frequency">Lattice cells across one unit in the first octave.</param>
        /// <param name="persistence">Each octave's amplitude relative to the one before.</param>
        /// <param name="octaves">How many octaves are summed, each at twice the frequency.</param>
        public Perlin(int seed, int frequency, float persistence, int octaves)
        {
            this.frequency = frequency;
            this.persistence = persistence;
            this.octaves = octaves;

            Random rnd = new Random(seed);
            for (int i = 0; i < 256; i++)
                perm[i] = i;
            for (int i = 255; i > 0; i--)
            {
                int j = rnd.Next(i + 1);
                int swap = perm[i];
                perm[i] = perm[j];
                perm[j] = swap;
            }
            // The second half repeats the first, so lookups past 255 need no wrapping.
            for (int i = 0; i < 256; i++)
                perm[256 + i] = perm[i];
        }

        public float Get(float x, float y, float z)
        {
            float sum = 0, total = 0, amplitude = 1, f = frequency;
            for (int i = 0; i < octaves; i++)
            {
                sum += Noise(x * f, y * f, z * f) * amplitude;
                total += amplitude;
                amplitude *= persistence;
                f *= 2;
            }
            return 0.5f + 0.5f * sum / total;
        }

        /// <summary>
        /// One octave, about -1..1: the gradients of the cell's eight corners, blended.
        /// </summary>
        private float Noise(float x, float y, float z)
        {
            int X = (int)Math.Floor(x) & 255, Y = (int)Math.Floor(y) & 255, Z = (int)Math.Floor(z) & 255;
            x -= (float)Math.Floor(x);
            y -= (float)Math.Floor(y);
            z -= (float)Math.Floor(z);
            float u = Fade(x), v = Fade(y), w = Fade(z);

            int A = perm[X] + Y, AA = perm[A] + Z, AB = perm[A + 1] + Z;
            int B = perm[X + 1] + Y, BA = perm[B] + Z, BB = perm[B + 1] + Z;

            return Lerp(w,
                Lerp(v, Lerp(u, Grad(perm[AA], x, y, z), Grad(perm[BA], x - 1, y, z)),
                        Lerp(u, Grad(perm[AB], x, y - 1, z), Grad(perm[BB], x - 1, y - 1, z))),
                Lerp(v, Lerp(u, Grad(perm[AA + 1], x, y, z - 1), Grad(perm[BA + 1], x - 1, y, z - 1)),
                        Lerp(u, Grad(perm[AB + 1], x, y - 1, z - 1), Grad(perm[BB + 1], x - 1, y - 1, z - 1))));
        }

        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        private static float Lerp(float t, float a, float b)
        {
            return a + t * (b - a);
        }

        /// <summary>
        /// The dot product of the offset with one of twelve edge gradients, picked by hash.
        /// </summary>
        private static float Grad(int hash, float x, float y, float z)
        {
            int h = hash & 15;
            float u = h < 8 ? x : y;
            float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }
    }
}
