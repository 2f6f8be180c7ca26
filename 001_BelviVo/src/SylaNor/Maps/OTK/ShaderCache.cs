/*
 * Builds each shader program once per context id and shader type, creating the IShaders type
 * through its parameterless constructor; later calls with the same pair get the stored program.
 */
using OpenTK.Graphics.OpenGL;
using LanraVia;
using System;
using System.Collections.Concurrent;

namespace SylaNor.Maps.OTK
{
    public class ShaderCache
    {


        public static ShaderProgram GetCachedShader(int context_id, Type t)
        {
            // E.g. context 3 and ShaderColor give the key "3;ShaderColor".
            var key = context_id.ToString() + ";" + t.Name;
            if (!_cache.ContainsKey(key))
            {
                var shader = (IShaders)Activator.CreateInstance(t);
                _cache.AddItem(key, new ShaderProgram(shader));
            }
            return _cache[key];
        }

        static ObjectCache<string, ShaderProgram> _cache;
        static ShaderCache()
        {
            _cache = new ObjectCache<string, ShaderProgram>();
        }
    }
}
