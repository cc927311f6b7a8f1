/*
 * Caches one material per shader name, creating it on first request and destroying every cached
 * material on Dispose.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        private Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;
            var isFound = m_Materials.TryGetValue(shaderName, out material);

            if (!isFound)
            {
                // An unknown shader name throws ArgumentException and nothing is cached.
                var shader = Shader.Find(shaderName);

                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the text after the last '/', so "Hidden/Post FX/Bloom"
                // becomes "PostFX - Bloom", and a name without '/' is kept whole; DontSave keeps
                // the material out of saved scenes.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                GraphicsUtils.Destroy(entry.Value);
            }

            // Clearing after destruction means a later Get creates fresh materials instead of
            // returning destroyed ones.
            m_Materials.Clear();
        }
    }
}
