/*
 * Links a set of compiled shaders into one GL program, looks up the locations of the uniforms the
 * set names, and then sets uniforms by name from boxed values. The constructor deletes the shaders
 * once linked, so the program keeps working but the same Shader objects can't be linked again.
 * ShaderCache creates one of these per context and shader type. Every GL call here needs the
 * owning context to be current.
 */
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed class ShaderProgram
    {
        // The shader program "id"
        private int _handle;
        /// <summary>
        /// Only uniforms with a location of 0 or more are stored; SetUniform ignores any name
        /// missing here.
        /// </summary>
        Dictionary<string, int> _uniformLocations;
        public ShaderProgram(IShaders shaders)
        {
            // Create the program and link the shaders...
            _handle = GL.CreateProgram();

            foreach (var shader in shaders.Shaders) {
                GL.AttachShader(_handle, shader.Handle);
            }

            GL.LinkProgram(_handle);
            string infoLog;
            GL.GetProgramInfoLog(_handle, out infoLog);
            // A non-empty link log stops an attached debugger; without a debugger, the log is not
            // reported and construction goes on.
            if (!string.IsNullOrEmpty(infoLog) && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            // Get all uniform locations

            _uniformLocations = new Dictionary<string, int>();
            foreach (var uniform in shaders.Uniforms)
            {
                int location = GetUniformLocation(uniform);

                // A negative location means the linked program has no active uniform of that name,
                // e.g. "pixelsize" in ShaderSimpleColorWorld, whose shaders never declare it.
                // Pending GL errors are checked and the name is left out.
                if (location < 0)
                {
                    HelperOGL.CheckGLErrors();
                }
                else
                {
                    _uniformLocations.Add(uniform, location);
                }
                
            }
            
            // Deleting the shaders after linking is allowed; the linked program keeps their code.
            foreach (var shader in shaders.Shaders)
            {
                // Detach and dispose shaders

                GL.DetachShader(_handle, shader.Handle);

                GL.DeleteShader(shader.Handle);
            }

            


        }


        public int GetAttribLocation(string name)
        {
            return GL.GetAttribLocation(_handle, name);
        }


        public int GetUniformLocation(string name)
        {
            return GL.GetUniformLocation(_handle, name);
        }

        /// <summary>
        /// GL applies this binding at the program's next link, and the constructor has already
        /// linked.
        /// </summary>
        public void BindAttribLocation(int id, string  locationName)
        {
            GL.BindAttribLocation(_handle, id, locationName);
        }


        public void Use()
        {
            GL.UseProgram(_handle);
        }


        public void SetUniformVariables(List<Tuple<string, object>> basic_shader_params, params Tuple<string, object>[] optional_shader_params)
        {
            // glUniform writes into the current program, so this program is made current first.
            Use();

            foreach (var basic in basic_shader_params) {
                if (_uniformLocations.ContainsKey(basic.Item1))
                     SetUniform(basic.Item1, basic.Item2);
            }
            // Optional values are set after the basic ones, so a name given in both ends up with
            // the optional value.
            foreach (var opt in optional_shader_params)
            {
                if (_uniformLocations.ContainsKey(opt.Item1))
                    SetUniform(opt.Item1, opt.Item2);
            }
        }



        public void SetUniform(string name, object data)
        {
            // A new overload has been created for setting a uniform so we can use the transform matrix.

            // We're going to find the uniform by name in a dictionary 
            // instead of calling GL.GetUniformLocation.

            if (!_uniformLocations.ContainsKey(name))
            {
                return;
            }

            var loc = _uniformLocations[name];

            // Values are matched by their boxed type. Any other type, e.g. a double, sends
            // nothing, though the error check below still runs.
            if (data is Matrix4)
            {
                var matrix = (Matrix4)data;
                GL.UniformMatrix4(loc, false, ref matrix);
            }
            else if (data is Matrix2)
            {
                var matrix = (Matrix2)data;
                GLX.UniformMatrix2(loc, false, ref matrix);
            }
            else if (data is Vector2)
            {
                GL.Uniform2(loc, (Vector2)data);
            }
            else if (data is Vector3)
            {
                GL.Uniform3(loc, (Vector3)data);
            }
            else if (data is Vector4)
            {
                GL.Uniform4(loc, (Vector4)data);
            }
            else if (data is int)
            {
                GL.Uniform1(loc, (int)data);
            }
            else if (data is float)
            {
                GL.Uniform1(loc, (float)data);
            }
            HelperOGL.CheckGLErrors(); // make sure that uniforms are not causing errors
        }

        /// <summary>
        /// SetUniform for float uniforms: whole numbers are sent as float, which glUniform1i
        /// would refuse for a float uniform.
        /// </summary>
        public void SetUniformF(string name, object data)
        {
            SetUniform(name, data is int i ? (float)i : data);
        }

        public void Dispose()
        {
        }
    }
}
