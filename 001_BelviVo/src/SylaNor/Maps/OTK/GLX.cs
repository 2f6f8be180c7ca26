/*
 * Exposes OpenGL entry points for vertex array objects, EXT framebuffers, EXT renderbuffers and
 * 2x2 uniform matrices by importing them straight from the macOS OpenGL framework. Each native
 * import is paired with a managed wrapper for a single object: it passes a count of 1 and one out
 * or ref variable, so callers deal with one plain name instead of arrays. A separate group of
 * private helpers multiplies 2x2 OpenTK matrices by going through float[,] arrays.
 */
using System;
using System.Runtime.InteropServices;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace SylaNor.Maps.OTK
{
    public static class GLX
    {
        public static void Test()
        {
        }



        /// <summary>
        /// The library path is absolute, so this import and every one below resolves only where the
        /// macOS OpenGL framework is installed at that location.
        /// </summary>
        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glGenVertexArrays")]
        public static extern void GenVertexArrays(UInt32 k, out UInt32 ar);

        /// <summary>
        /// Requests exactly one vertex array name; the native call writes it into the out variable,
        /// which is then returned to the caller.
        /// </summary>
        public static UInt32 GenVertexArray()
        {
            UInt32 arr;
            GenVertexArrays(1, out arr);
            return arr;

        }

        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glBindVertexArray")]
        public static extern void BindVertexArrays(UInt32 ar);

        public static void BindVertexArray(UInt32 arr)
        {
            BindVertexArrays(arr);
        }

        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glDeleteVertexArrays")]
        public static extern void DeleteVertexArrays(UInt32 n, ref UInt32 ar);

        /// <summary>
        /// The uint is a by-value copy, so the ref passes the address of that local copy and the
        /// caller's variable keeps its value after the object is deleted.
        /// </summary>
        public static void DeleteVertexArrays(UInt32 arr)
        {
            DeleteVertexArrays(1, ref arr);
        }

        /* -------------------------------------
         * FrameBuffer EXT
         * ------------------------------- */
        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glGenFramebuffersEXT")]
        public static extern void NowGenFrameBuffer(UInt32 k, out UInt32 ar);

        /// <summary>
        /// Same single-name pattern for EXT framebuffer objects; the value returned here is what
        /// BindFrameBuffer and DeleteFrameBuffer expect.
        /// </summary>
        public static UInt32 GenFrameBuffer()
        {
            UInt32 arr;
            NowGenFrameBuffer(1, out arr);
            return arr;

        }

        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glBindFramebufferEXT")]
        public static extern void NowBindFrameBuffer(FramebufferTarget buffer, UInt32 ar);

        public static void BindFrameBuffer(FramebufferTarget buffer, UInt32 arr)
        {
            NowBindFrameBuffer(buffer, arr);
        }

        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glDeleteFramebuffersEXT")]
        public static extern void NowDeleteFrameBuffer(UInt32 n, ref UInt32 ar);

        public static void DeleteFrameBuffer(uint arr)
        {
            NowDeleteFrameBuffer(1, ref arr);
        }


        /* -------------------------------------
        * RenderBuffer EXT
        * ------------------------------- */
        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glGenRenderbuffersEXT")]
        public static extern void NowGenRenderBuffer(UInt32 k, out UInt32 ar);

        /// <summary>
        /// Same single-name pattern for EXT renderbuffers, paired with BindRenderBuffer and
        /// DeleteRenderBuffer below.
        /// </summary>
        public static UInt32 GenRenderBuffer()
        {
            UInt32 arr;
            NowGenRenderBuffer(1, out arr);
            return arr;

        }

        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glBindRenderbufferEXT")]
        public static extern void NowBindRenderBuffer(RenderbufferTarget buffer, UInt32 ar);

        public static void BindRenderBuffer(RenderbufferTarget buffer, UInt32 arr)
        {
            NowBindRenderBuffer(buffer, arr);
        }

        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glDeleteRenderbuffersEXT")]
        public static extern void NowDeleteRenderBuffer(UInt32 n, ref UInt32 ar);

        public static void DeleteRenderBuffer(uint arr)
        {
            NowDeleteRenderBuffer(1, ref arr);
        }



        [DllImport("/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL", EntryPoint = "glUniformMatrix2fv")]
        public static extern void NowUniformMatrix2(int n, int transpose, bool ar, ref float farr);

        /// <summary>
        /// The matrix is flattened row by row, so row 0 holds M11 and M12.
        /// </summary>
        public static void UniformMatrix2(int n, bool ar, ref Matrix2 arr)
        {
            // A fresh four-element array is built on every call, so the native side reads the
            // values from contiguous managed memory.
            float[] farr = new[] { arr.M11, arr.M12, arr.M21, arr.M22 };
            // Passing ref farr[0] hands over the address of the first element so the import can
            // read all four floats; the second argument is fixed at 1, and n and ar are forwarded
            // unchanged.
            NowUniformMatrix2(n, 1, ar, ref farr[0]);
        }





        private static float[,] ToFloatArray(Matrix2 m)
        {
            return new float[,] { { m.M11, m.M12 }, { m.M21, m.M22 } };
        }

        private static Matrix2 ToMatrix(float[,] array)
        {
            return new Matrix2(array[0, 0], array[0, 1], array[1, 0], array[1, 1]);
        }

        /// <summary>
        /// Returns the product A·B·C, multiplied left to right. Example: A = [[1,2],[3,4]], B =
        /// [[0,1],[1,0]], C = identity gives A·B = [[2,1],[4,3]], and multiplying by C leaves it
        /// unchanged.
        /// </summary>
        internal static Matrix2 MultiplyMatrix(Matrix2 A, Matrix2 B, Matrix2 C)
        {
            // translate to float array
            float[,] matrixA = ToFloatArray(A);
            float[,] matrixB = ToFloatArray(B);
            float[,] matrixC = ToFloatArray(C);

            float[,] result = MultiplyMatrices(matrixA, matrixB);
            float[,] finalresult = MultiplyMatrices(result, matrixC);

            return ToMatrix(finalresult);
        }



        /// <summary>
        /// Uses the textbook triple loop and returns a rowsA × colsB array. The inner loop runs
        /// over colsA, so the method relies on colsA being equal to rowsB, which holds for the 2x2
        /// inputs used here.
        /// </summary>
        private static float[,] MultiplyMatrices(float[,] a, float[,] b)
        {
            int rowsA = a.GetLength(0);
            int colsA = a.GetLength(1);
            int rowsB = b.GetLength(0);
            int colsB = b.GetLength(1);

            float[,] result = new float[rowsA, colsB];

            for (int i = 0; i < rowsA; i++)
            {
                for (int j = 0; j < colsB; j++)
                {
                    float sum = 0;
                    for (int k = 0; k < colsA; k++)
                    {
                        // Entry (i, j) is the dot product of row i of a with column j of b; for
                        // example, row 0 of [[1,2],[3,4]] with column 0 of [[0,1],[1,0]] gives 1·0
                        // + 2·1 = 2.
                        sum += a[i, k] * b[k, j];
                    }
                    result[i, j] = sum;
                }
            }

            return result;
        }


    }
}
