/*
 * Reprojects a raster image on the GPU by drawing it as a textured mesh, with per-vertex UVs, into
 * an offscreen RGBA framebuffer and reading the pixels back. DoJob stores the image and UVs in the
 * single _job field, signals the loop with ReportNewJob and returns Bmp2 once that call returns.
 * RenderJob runs on the loop, where InitLoop created the GL context, shader, mesh and framebuffer,
 * and it fills Bmp2. SetSize restarts the loop so these resources are rebuilt for a new bitmap
 * size or mesh resolution.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using LanraVia;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using static SylaNor.Maps.OTK.ShaderTexture;
using Strings = BelviVo.StringTable;
using Bitmap = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    public class LoopActionReprojectTexture : SameThreadLoopJobs<Bitmap> {
        private int _bmpWidth;
        private int _bmpHeight;
        private int _segments;

        private ShaderProgram _shader;
        private VertexBuffer<TextureVertex> _vertexBuffer;
        private VertexArray<TextureVertex> _vertexArray;

        private uint fb;
        private uint rb;

        private Job _job;
        private IDisposable windowcleanup;

        /// <summary>
        /// InitLoop reads these values, so the loop is restarted only when one of them actually
        /// changes.
        /// </summary>
        public void SetSize(int width, int height, int segments) {
            if(width != _bmpWidth || height != _bmpHeight || segments != _segments) {
                _bmpWidth = width;
                _bmpHeight = height;
                _segments = segments;
                StopLoop();
                RunLoop();
            }
        }
        public override Bitmap DoJob(params object[] parameter) {
            // Expects the UV array first and the source image second. Arguments of another type
            // become null.
            float[,] uv = parameter[0] as float[,];
            Bitmap bmp1 = parameter[1] as Bitmap;
            _job = new Job() { Bmp1 = bmp1, Bmp2 = null, Uv = uv };
            ReportNewJob();
            Bitmap result = _job.Bmp2;
            _job = null;
            return result;
        }
        protected override void InitLoop() {
            base.InitLoop();
            var ctx = new kG.nJi();
            ctx.frB();
            // The context is kept so CancelLoop can dispose it when the loop stops.
            windowcleanup = ctx;

            HelperOGL.CheckGLErrors();
            float width = 1;
            float height = 1;
            // A 1 by 1 orthographic view, with the camera at (0.5, 0.5, 1) looking at z = 0, maps
            // the unit square [0,1]×[0,1] onto the whole viewport.
            var ortho = Matrix4.CreateOrthographic(width , height, 0, 2);
            var modelview = Matrix4.LookAt(width / 2, height / 2, 1, width / 2, height / 2, 0, 0, 1, 0);

            _shader = new ShaderProgram(new ShaderTexture());
            _shader.SetUniformVariables(new List<Tuple<string, object>> { Tuple.Create<string, object>(Strings.Get(5558), ortho), Tuple.Create<string, object>(Strings.Get(5596), modelview) }, System.Array.Empty<Tuple<string, object>>());

            // The mesh covers the unit area with _segments subdivisions. Each vertex has 5 floats:
            // 3 for position at offset 0 and 2 for texture coordinates at offset 12 bytes, with a
            // stride of 20 bytes.
            _vertexBuffer = TileMesh.Create(new LanraVia.Geo.LocationArea(1, 0, 0, 1), _segments, new SylaNor.Maps.World.Shape.Simple());
            _vertexArray = new VertexArray<TextureVertex>(_vertexBuffer,
                new VertexAttribute(Strings.Get(4984), 3, VertexAttribPointerType.Float, sizeof(float) * 5, 0),
                new VertexAttribute(Strings.Get(5076), 2, VertexAttribPointerType.Float, sizeof(float) * 5, sizeof(float) * 3));

            HelperOGL.CheckGLErrors();

            //create FrameBuffer for rendering
            fb = GLX.GenFrameBuffer();
            GLX.BindFrameBuffer(FramebufferTarget.Framebuffer, fb);
            HelperOGL.CheckGLErrors();


            rb = GLX.GenRenderBuffer();
            GLX.BindRenderBuffer(RenderbufferTarget.Renderbuffer, rb);
            HelperOGL.CheckGLErrors();
            // The color storage has the bitmap size. It stays fixed until SetSize restarts the
            // loop.
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Rgba8, _bmpWidth, _bmpHeight);
            HelperOGL.CheckGLErrors();
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, rb);
            HelperOGL.CheckGLErrors();

            var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            // An incomplete framebuffer only triggers another error check here, and setup
            // continues.
            if(status != FramebufferErrorCode.FramebufferCompleteExt) {
                HelperOGL.CheckGLErrors();
            }


            //alle Ausgaben in den FBO:
            GL.Viewport(0, 0, _bmpWidth, _bmpHeight);
            GL.Disable(EnableCap.DepthTest);
            GL.DepthMask(false);


        }

        /// <summary>
        /// Unbinds and deletes the renderbuffer and framebuffer, then the vertex array, and finally
        /// disposes the context created in InitLoop.
        /// </summary>
        protected override void CancelLoop() {
            base.CancelLoop();
            //cleanup
            GLX.BindRenderBuffer(RenderbufferTarget.Renderbuffer, 0);
            GLX.DeleteRenderBuffer(rb);
            GLX.DeleteFrameBuffer(fb);

            HelperOGL.DeleteVertexArray(ref _vertexArray);
            windowcleanup.Dispose();

        }

        /// <summary>
        /// Clearing to transparent black leaves alpha 0 wherever the mesh does not cover.
        /// ReportJobDone is called even when there was no job to render.
        /// </summary>
        protected override void RenderJob() {
            if(_job != null && _vertexArray != null) {
                GL.ClearColor(0f, 0f, 0f, 0f);
                GL.Clear(ClearBufferMask.ColorBufferBit);
                HelperOGL.CheckGLErrors();
                // The UVs of each job are written into the shared mesh before drawing, so each
                // image can be warped differently.
                _vertexBuffer.SetUV(_job.Uv);
                _vertexArray.Update(_shader);
                HelperOGL.CheckGLErrors();
                var texture = _job.Bmp1.CreateTexture(true, false);
                GL.BindTexture(TextureTarget.Texture2D, texture);
                HelperOGL.CheckGLErrors();
                _vertexArray.Render();
                HelperOGL.CheckGLErrors();

                // The output is allocated at the current size, and the framebuffer is read into
                // its locked pixel buffer.
                _job.Bmp2 = new Bitmap(_bmpWidth, _bmpHeight);
                using(var descriptor = kG.BufferFactory.Lock(_job.Bmp2.Pixels)) {
                    GL.ReadPixels(0, 0, _bmpWidth, _bmpHeight, HelperOGL.PixelFormatFromBits(32), PixelType.UnsignedByte, descriptor.ImageData);
                }
                HelperOGL.CheckGLErrors();

                // A texture is created for each job and deleted after the readback.
                HelperOGL.DeleteTexture(ref texture);
            }
            ReportJobDone();
        }
        /// <summary>
        /// Carries the input image, the UVs and the result between DoJob and RenderJob.
        /// </summary>
        class Job {
            public Bitmap Bmp1;
            public Bitmap Bmp2;
            public float[,] Uv;
        }
    }
}
