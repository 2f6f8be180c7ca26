namespace kG {
public struct Hsv<T> : LTo<T>, WT4, hT3, zTn<T> where T : struct {
public T Hue;
public T Saturation;
public T Value;

public Hsv(T hue, T saturation, T value) {
pya.KLDsXz();
Hue = hue;
Saturation = saturation;
Value = value;
}

public override string ToString() {
return string.Format(lyn.QeBC(2186), Hue, Saturation, Value);
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
public static void S7y(Hsv<byte> color, ref oGH<byte> result) {
// Zero saturation means gray, so all three channels take the value and the hue is ignored.
if (color.Saturation == 0) {
result.E70 = color.Value;
result.j7x = color.Value;
result.e7e = color.Value;
return;
}
// Hue is stored halved so a full circle fits in a byte. Doubling it gives degrees 0..358 for
// inputs 0..179. Values of 180 and above give a sector of 6 or more, which falls through to the
// default case.
int scaledHue = color.Hue * 2;
int sector = scaledHue / 60;
int fraction = scaledHue % 60;
// Chroma is value times saturation, scaled by 255 squared. Dividing by 255 before multiplying by
// the fraction keeps integer math in range but rounds down early. Example: hue 45, saturation 255,
// value 200 gives 90 degrees, sector 1 and fraction 30. Chroma is 51000, which divides down to
// 200. So low is 0, falling is 100 and rising is 100.
int chroma = color.Value * color.Saturation;
byte low = (byte)(color.Value - chroma / 255);
byte falling = (byte)(color.Value - chroma / 255 * fraction / 60);
byte rising = (byte)(color.Value - chroma / 255 * (60 - fraction) / 60);
// Each 60 degree sector fixes one channel at value and one at low, and slides the third. Sector 5
// and any out-of-range sector share the default case.
switch (sector) {
case 0: result.E70 = color.Value; result.j7x = rising; result.e7e = low; return;
case 1: result.E70 = falling; result.j7x = color.Value; result.e7e = low; return;
case 2: result.E70 = low; result.j7x = color.Value; result.e7e = rising; return;
case 3: result.E70 = low; result.j7x = falling; result.e7e = color.Value; return;
case 4: result.E70 = rising; result.j7x = low; result.e7e = color.Value; return;
default: result.E70 = color.Value; result.j7x = low; result.e7e = falling; return;
}
}
}

public static class bT1 {
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
public static oGH<byte> N7s(this Hsv<byte> color) {
oGH<byte> result = default(oGH<byte>);
Hsv<byte>.S7y(color, ref result);
return result;
}
}

public struct HTi<T> : LTo<T>, WT4, hT3, zTn<T> where T : struct {
public T Q7M;
public T q73;
public T X7z;

public HTi(T first, T second, T third) {
pya.KLDsXz();
Q7M = first;
q73 = second;
X7z = third;
}

public override string ToString() {
return string.Format(lyn.QeBC(2234), Q7M, q73, X7z);
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
public static void D7j(HTi<byte> color, ref oGH<byte> source) {
source.E70 = color.Q7M;
source.j7x = color.q73;
source.e7e = color.X7z;
}
}

/// <summary>
/// Collection of extension methods for images, stored as 2D arrays.
/// </summary>
public static class BufferFactory {
/// <summary>
/// Returns the width of the 2D array.
/// </summary>
/// <typeparam name="T">2D array element type.</typeparam>
/// <param name="image">2D array.</param>
/// <returns>Width of the 2D array; equivalent to image.GetLength(1).</returns>
public static int Width<T>(this T[,] image) {
return image.GetLength(1);
}

/// <summary>
/// Returns the height of the 2D array.
/// </summary>
/// <typeparam name="T">2D array element type.</typeparam>
/// <param name="image">2D array.</param>
/// <returns>Height of the 2D array; equivalent to image.GetLength(0).</returns>
public static int Height<T>(this T[,] image) {
return image.GetLength(0);
}

/// <summary>
/// Returns the width and height of the 2D array.
/// </summary>
/// <typeparam name="T">2D array element type.</typeparam>
/// <param name="image">2D array.</param>
/// <returns>New Size of the 2D array; equivalent to new Size(image.GetLength(1), image.GetLength(0)).</returns>
public static SdK Size<T>(this T[,] image) {
return new SdK(Width<T>(image), Height<T>(image));
}

/// <summary>
/// Returns a corresponding bitmap for the 2D array.
/// </summary>
/// <typeparam name="T">2D array element type.</typeparam>
/// <param name="image">2D array.</param>
/// <returns>New Bitmaps for the 2D array.</returns>
public static mCw<T> Lock<T>(this T[,] image) where T : struct {
return mCw<T>.N5h(image);
}

/// <summary>
/// Returns a corresponding bitmap for the 2D array subset.
/// </summary>
/// <typeparam name="T">2D array element type.</typeparam>
/// <param name="image">2D array.</param>
/// <param name="area">Area inside the 2D array for which you want the Bitmaps.</param>
/// <returns>New Bitmaps for the 2D array subset.</returns>
public static mCw<T> Lock<T>(this T[,] image, IntRectangle area) where T : struct {
return mCw<T>.N5h(image).y50(area);
}

/// <summary>
/// Clears the array by initializing it to its default value.
/// </summary>
/// <remarks>
/// <para>This is much faster than calling the indexer for each element or looping using the indices.</para>
/// <para>This also considers all the elements in all dimensions!</para>
/// </remarks>
public static void fHp<T>(this T[,] image) where T : struct {
// Length counts every element across both dimensions, so one call clears the whole array.
System.Array.Clear(image, 0, image.Length);
}

/// <summary>
/// Returns true if all elements of 2D array are equal to default value.
/// </summary>
public static bool WHu<T>(this T[,] image) where T : struct {
T[,] array = image;
int lastRow = array.GetUpperBound(0);
int lastColumn = array.GetUpperBound(1);
// Walks from the lower to the upper bound of each dimension, so arrays with non-zero lower bounds
// are also checked. An empty array returns true.
for (int row = array.GetLowerBound(0); row <= lastRow; ++row) {
for (int column = array.GetLowerBound(1); column <= lastColumn; ++column) {
T element = array[row, column];
if (!element.Equals(default(T))) return false;
}
}
return true;
}

/// <summary>
/// Returns a clone of this array.
/// </summary>
public static T[,] KHI<T>(this T[,] image) where T : struct {
return (T[,])image.Clone();
}

/// <summary>
/// Creates a two-dimensional array of the same size, i.e. "width" and "height", as the input.
/// </summary>
public static T[,] tHw<T>(this T[,] image) {
return new T[Height<T>(image), Width<T>(image)];
}

public static ColorInfo zH2<T>(this T[,] image) where T : struct {
return ColorInfo.GetInfo<T>();
}

/// <summary>
/// Computes and returns a stride, i.e. length of a row measured in bytes, padded to the given alignment.
/// </summary>
public static int vHo<TImage>(this TImage image, int alignment = 4) where TImage : IImageShared {
int stride = image.Width * image.ColorInfo.GetPixelSize();
// An alignment of 0 means no padding. Example: width 10 at 3 bytes per pixel gives 30 bytes, which
// pads to 32 with alignment 4. A row that is already aligned is left unchanged.
if (alignment != 0 && (stride % alignment != 0)) {
stride += alignment - (stride % alignment);
}
return stride;
}

/// <summary>
/// Converts an array of one value type into an array of another value type using a given delegate.
/// </summary>
/// <typeparam name="TSrc">Source value type.</typeparam>
/// <typeparam name="TDst">Destination value type.</typeparam>
/// <param name="source">Array to be converted.</param>
/// <param name="convert">Delegate applied to convert the source array.</param>
/// <returns>Destination array with the same dimensions as the source array.</returns>
public static TDst[,] wHK<TSrc, TDst>(this TSrc[,] source, System.Func<TSrc, TDst> convert) {
ConvertState<TSrc, TDst> state = new ConvertState<TSrc, TDst>();
state.convert = convert;
state.source = source;
SdK size = Size<TSrc>(state.source);
state.dest = new TDst[size.GetHeight(), size.Width];
// The callback runs once per element, with Qg9 as the row and AgO as the column. Each call writes
// only its own cell, so convert must not depend on the order of elements or on other cells.
ParallelRunner.vgG(state.Run, Width<TSrc>(state.source), Height<TSrc>(state.source));
return state.dest;
}

/// <summary>
/// Applies the given <paramref name="apply"/> delegate to all raw array elements and optionally stores the result.
/// </summary>
/// <typeparam name="T">Value type of the array.</typeparam>
/// <param name="source">The array to apply the delegate to.</param>
/// <param name="apply">Delegate to apply to individual array elements.</param>
/// <param name="overwrite">If true, the source array is overwritten. If false, the destination array is a new array.</param>
public static T[,] IHc<T>(this T[,] source, System.Func<T, T> apply, bool overwrite = false) {
ApplyState<T> state = new ApplyState<T>();
state.apply = apply;
state.source = source;
SdK size = Size<T>(state.source);
// With overwrite, source and dest are the same array. This works because each cell is read and
// written only by its own call.
state.dest = overwrite ? state.source : new T[size.GetHeight(), size.Width];
ParallelRunner.vgG(state.Run, Width<T>(state.source), Height<T>(state.source));
return state.dest;
}

/// <summary>
/// Overwrites array elements with a given value.
/// </summary>
public static void Fill<T>(this T[,] array, T value) where T : struct {
FillState<T> state = new FillState<T>();
state.array = array;
state.value = value;
ParallelRunner.vgG(state.Run, Width<T>(state.array), Height<T>(state.array));
}

/// <summary>
/// Overwrites array subset with a given value.
/// </summary>
public static void Fill<T>(this T[,] array, T value, IntRectangle area) where T : struct {
FillAreaState<T> state = new FillAreaState<T>();
state.array = array;
state.area = area;
state.value = value;
// The callback ranges over the area size only and is offset by the area origin. The area must lie
// inside the array, or indexing throws.
ParallelRunner.vgG(state.Run, state.area.Width, state.area.GetHeight());
}

/// <summary>
/// Overwrites array subset with a given value where the given mask is set.
/// </summary>
public static void Fill<T>(this T[,] array, T value, IntRectangle area, bool[,] mask) {
FillAreaBoolMaskState<T> state = new FillAreaBoolMaskState<T>();
state.mask = mask;
state.area = area;
state.array = array;
state.value = value;
// The whole mask must match the whole array in size, even though only the area is written.
if (Size<T>(state.array) != Size<bool>(state.mask)) {
throw new System.ArgumentException(lyn.QeBC(2396));
}
ParallelRunner.vgG(state.Run, state.area.Width, state.area.GetHeight());
}

/// <summary>
/// Overwrites array subset with a given value where the given mask has a non-zero value.
/// </summary>
public static void Fill<T>(this T[,] array, T value, IntRectangle area, tTJ<byte>[,] mask) {
FillAreaByteMaskState<T> state = new FillAreaByteMaskState<T>();
state.mask = mask;
state.area = area;
state.array = array;
state.value = value;
// The whole mask must match the whole array in size, even though only the area is written.
if (Size<T>(state.array) != Size<tTJ<byte>>(state.mask)) {
throw new System.ArgumentException(lyn.QeBC(2396));
}
ParallelRunner.vgG(state.Run, state.area.Width, state.area.GetHeight());
}

/// <summary>
/// Overwrites array elements with a given value where the given mask has a non-zero value.
/// </summary>
public static void Fill<T>(this T[,] array, T value, tTJ<byte>[,] mask) {
FillByteMaskState<T> state = new FillByteMaskState<T>();
state.mask = mask;
state.array = array;
state.value = value;
if (Size<T>(state.array) != Size<tTJ<byte>>(state.mask)) {
throw new System.ArgumentException(lyn.QeBC(2396));
}
ParallelRunner.vgG(state.Run, Width<T>(state.array), Height<T>(state.array));
}

/// <summary>
/// Overwrites array elements with a given value where the given mask is set.
/// </summary>
public static void Fill<T>(this T[,] array, T value, bool[,] mask) {
FillBoolMaskState<T> state = new FillBoolMaskState<T>();
state.mask = mask;
state.array = array;
state.value = value;
if (Size<T>(state.array) != Size<bool>(state.mask)) {
throw new System.ArgumentException(lyn.QeBC(2396));
}
ParallelRunner.vgG(state.Run, Width<T>(state.array), Height<T>(state.array));
}

private sealed class ConvertState<TSrc, TDst> {
public TDst[,] dest;
public System.Func<TSrc, TDst> convert;
public TSrc[,] source;
public ConvertState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
dest[thread.Qg9, thread.AgO] = convert(source[thread.Qg9, thread.AgO]);
}
}

private sealed class ApplyState<T> {
public T[,] dest;
public System.Func<T, T> apply;
public T[,] source;
public ApplyState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
dest[thread.Qg9, thread.AgO] = apply(source[thread.Qg9, thread.AgO]);
}
}

private sealed class FillState<T> where T : struct {
public T[,] array;
public T value;
public FillState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
array[thread.Qg9, thread.AgO] = value;
}
}

private sealed class FillAreaState<T> where T : struct {
public T[,] array;
public IntRectangle area;
public T value;
public FillAreaState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
array[thread.Qg9 + area.Y, thread.AgO + area.X] = value;
}
}

private sealed class FillAreaBoolMaskState<T> {
public bool[,] mask;
public IntRectangle area;
public T[,] array;
public T value;
public FillAreaBoolMaskState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
if (mask[thread.Qg9 + area.Y, thread.AgO + area.X]) array[thread.Qg9 + area.Y, thread.AgO + area.X] = value;
}
}

private sealed class FillAreaByteMaskState<T> {
public tTJ<byte>[,] mask;
public IntRectangle area;
public T[,] array;
public T value;
public FillAreaByteMaskState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
// A mask element counts as set when its byte value is non-zero.
if ((byte)mask[thread.Qg9 + area.Y, thread.AgO + area.X] != 0) array[thread.Qg9 + area.Y, thread.AgO + area.X] = value;
}
}

private sealed class FillByteMaskState<T> {
public tTJ<byte>[,] mask;
public T[,] array;
public T value;
public FillByteMaskState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
if ((byte)mask[thread.Qg9, thread.AgO] != 0) array[thread.Qg9, thread.AgO] = value;
}
}

private sealed class FillBoolMaskState<T> {
public bool[,] mask;
public T[,] array;
public T value;
public FillBoolMaskState() {
pya.KLDsXz();
}
internal void Run(ThreadRange thread) {
if (mask[thread.Qg9, thread.AgO]) array[thread.Qg9, thread.AgO] = value;
}
}
}

/// <summary>
/// Collection of extension methods for images, stored as 2D arrays, with conversions to other objects.
/// </summary>
public static class rkX {
/// <summary>
/// Composes a 2D array image from channels of 2D array masks.
/// </summary>
/// <typeparam name="TDst">2D array image element type.</typeparam>
/// <typeparam name="TSrc">Source mask 2D array image channel element type.</typeparam>
/// <param name="channels">List of source 2D array image channels.</param>
/// <param name="channelIndices">List of target 2D array image channel indices. Its length must be at most equal to the number of channels.</param>
/// <returns>2D array with the indicated channels.</returns>
public static TDst[,] YHV<TDst, TSrc>(this System.Collections.Generic.IList<tTJ<TSrc>[,]> channels, params int[] channelIndices) where TDst : struct, zTn<TSrc> where TSrc : struct {
// The area is taken from the first channel at the origin. An empty list throws here, and all
// channels are assumed to be at least this size.
IntRectangle area = new IntRectangle(default(IntPoint), channels[0].Size());
return RHa<TDst, TSrc>(channels, area, channelIndices);
}

/// <summary>
/// Composes a subset area of a 2D array image from channels of 2D array masks.
/// </summary>
/// <typeparam name="TDst">2D array image element type.</typeparam>
/// <typeparam name="TSrc">Source mask 2D array image channel element type.</typeparam>
/// <param name="channels">List of source 2D array image channels.</param>
/// <param name="area">Area of the source channels to compose.</param>
/// <param name="channelIndices">List of target 2D array image channel indices. Its length must be at most equal to the number of channels.</param>
/// <returns>2D array with subset area and indicated channels.</returns>
public static TDst[,] RHa<TDst, TSrc>(this System.Collections.Generic.IList<tTJ<TSrc>[,]> channels, IntRectangle area, params int[] channelIndices) where TDst : struct, zTn<TSrc> where TSrc : struct {
TDst[,] result = new TDst[area.GetHeight(), area.Width];
using (mCw<TDst> target = result.Lock<TDst>()) {
// Channels are paired with indices by position. Extra channels beyond channelIndices.Length are
// ignored, and fewer channels than indices throws.
for (int index = 0; index < channelIndices.Length; ++index) {
// The area is applied to each source, so the result has the area's size and its origin is the
// area's corner.
using (mCw<tTJ<TSrc>> source = channels[index].Lock<tTJ<TSrc>>()) {
InsertChannel<TDst, TSrc>(target, source.y50(area), channelIndices[index]);
}
}
}
return result;
}

/// <summary>
/// Inserts a mask into a 2D array image at the specified channel.
/// </summary>
/// <typeparam name="TDst">Target value type of the image.</typeparam>
/// <typeparam name="TSrc">Source Value type of the mask.</typeparam>
/// <param name="image">Target 2D array image.</param>
/// <param name="mask">2D array mask to insert.</param>
/// <param name="channel">Index of the image channel to insert the mask in.</param>
public static void yH8<TDst, TSrc>(this TDst[,] image, tTJ<TSrc>[,] mask, int channel) where TDst : struct, zTn<TSrc> where TSrc : struct {
using (mCw<TDst> target = image.Lock<TDst>())
using (mCw<tTJ<TSrc>> source = mask.Lock<tTJ<TSrc>>()) {
InsertChannel<TDst, TSrc>(target, source, channel);
}
}

private static unsafe void InsertChannel<TDst, TSrc>(mCw<TDst> target, mCw<tTJ<TSrc>> source, int channel) where TDst : struct, zTn<TSrc> where TSrc : struct {
// The target size drives the loops, so the source must be at least as large as the target.
int width = target.Width, height = target.Height;
// The channel size is the byte width of one channel. The pixel size is the byte width of a whole
// target pixel.
int channelSize = target.ColorInfo.GetChannelSize(), pixelSize = target.ColorInfo.GetPixelSize();
byte* sourceRow = (byte*)(void*)source.ImageData;
// The starting offset selects the channel inside each target pixel. The channel must be less than
// the pixel's channel count, because the pointer writes are not checked.
byte* targetRow = (byte*)(void*)target.ImageData + channel * target.ColorInfo.GetChannelSize();
for (int row = 0; row < height; ++row) {
byte* sourcePixel = sourceRow;
byte* targetPixel = targetRow;
for (int column = 0; column < width; ++column) {
// Copies raw bytes, so the source element must have the same byte size as one target channel.
for (int offset = 0; offset < channelSize; ++offset) targetPixel[offset] = sourcePixel[offset];
// The source advances by one channel per pixel because a mask holds a single channel. The target
// advances by a whole pixel.
sourcePixel += channelSize;
targetPixel += pixelSize;
}
// Rows advance by stride rather than by width, so row padding in either image is skipped.
sourceRow += source.Stride;
targetRow += target.Stride;
}
}
}
}
