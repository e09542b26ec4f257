/*
 * Decodes a GIF stream into a list of full-canvas Android bitmaps with per-frame delays and a loop
 * count. Read parses the header and global color table, then walks the block stream only until the
 * first image has been decoded; Complete must be called afterwards to decode the remaining frames
 * and close the stream. Each image goes through ReadBitmap, then DecodeBitmapData (LZW into
 * palette indices), then SetPixels (drawing over the previous frame according to its disposal
 * code), then ResetFrame. ResetFrame carries the frame's rectangle, disposal code and bitmap over
 * as the "last" state for the next frame. Errors are not thrown but recorded in a status field
 * that stops the parsing loops.
 */
using Android.Graphics;
using Java.IO;
using System;
using System.IO;
using System.Collections.Generic;

namespace DorvaLin.Android.Core.Util
{
    /// <summary>
    /// GIF decoder that hopefully has a better memory footprint
    /// </summary>
    public class GifDecoder
    {
        /// <summary>
        /// Status codes returned by Read(Stream); any non-zero status makes Err() true and halts
        /// the parsing loops.
        /// </summary>
        private const int STATUS_OK = 0;
        private const int STATUS_FORMAT_ERROR = 1;
        private const int STATUS_OPEN_ERROR = 2;
        /// <summary>
        /// LZW codes are at most 12 bits, so the prefix and suffix tables hold 4096 entries.
        /// </summary>
        private const int MAX_STACK_SIZE = 4096;
        private const int MIN_DELAY = 100;
        /// <summary>
        /// Threshold used by GetDelay: a delay below this many milliseconds is replaced by
        /// MIN_DELAY.
        /// </summary>
        private const int MIN_DELAY_ENFORCE_THRESHOLD = 20;

        public int FrameCount { get; private set; }
        /// <summary>
        /// Defaults to 1 and is only overwritten when a NETSCAPE2.0 application extension carries a
        /// loop-count sub-block.
        /// </summary>
        public int LoopCount { get; private set; } = 1;
        private Stream _inputStream;
        private int _status;
        private int _width;
        private int _height;
        private bool _gctFlag;
        private int _gctSize;
        private int[] _gct;
        private int[] _lct;
        /// <summary>
        /// Active color table for the current image: either the local table or the global one
        /// itself, so temporary edits to it also affect _gct.
        /// </summary>
        private int[] _act;
        private int _bgIndex;
        private int _bgColor;
        private int _lastBgColor;
        private int _pixelAspect;
        private bool _lctFlag;
        private bool _interlace;
        private int _lctSize;
        private int _ix;
        private int _iy;
        private int _iw;
        private int _ih;
        /// <summary>
        /// Position and size of the previously drawn image, saved by ResetFrame; SetPixels clears
        /// this rectangle when the previous disposal code is 2.
        /// </summary>
        private int _lrx;
        private int _lry;
        private int _lrw;
        private int _lrh;
        private Bitmap _image;
        private Bitmap _lastBitmap;
        /// <summary>
        /// Holds one data sub-block; a block's length prefix is a single byte, so 255 bytes is the
        /// maximum and 256 always fits.
        /// </summary>
        private readonly byte[] _block = new byte[256];
        private int _blockSize;
        /// <summary>
        /// Disposal code of the image being read, set by ReadGraphicControlExt and 0 when none was
        /// read; _lastDispose holds the previous image's code for SetPixels.
        /// </summary>
        private int _dispose;
        private int _lastDispose;
        private bool _transparency;
        private int _delay;
        private int _transIndex;
        /// <summary>
        /// LZW string table, reused across frames: entry i is the string of code _prefix[i]
        /// followed by byte _suffix[i].
        /// </summary>
        private short[] _prefix;
        private byte[] _suffix;
        private byte[] _pixelStack;
        private byte[] _pixels;
        private List<GifFrame> _frames;
        /// <summary>
        /// False until Read(Stream) returns; while false, ReadContents stops after the first image,
        /// and Complete then reads the rest with it set to true.
        /// </summary>
        bool _readComplete;

        private class GifFrame
        {
            public Bitmap Image { get; }

            public int Delay { get; }

            public GifFrame(Bitmap image, int delay)
            {
                this.Image = image;
                this.Delay = delay;
            }
        }

        public GifDecoder()
        {
            _readComplete = false;
        }

        /// <summary>
        /// Returns the frame's delay in milliseconds, or -1 when frameIndex is outside
        /// 0..FrameCount-1; the result is also written to the shared _delay field.
        /// </summary>
        public int GetDelay(int frameIndex)
        {
            _delay = -1;
            if (frameIndex >= 0 && frameIndex < FrameCount)
            {
                _delay = _frames[frameIndex].Delay;
                // GIFs get a frame delay of 100 ms when its original value is
                // equal or lower than 10 ms
                if (_delay < MIN_DELAY_ENFORCE_THRESHOLD)
                {
                    _delay = MIN_DELAY;
                }
            }
            return _delay;
        }

        /// <summary>
        /// Creates new frame image from current data (and previous
        /// frames as specified by their disposition codes).
        /// </summary>
        private void SetPixels()
        {
            // Builds a _width by _height ARGB array: first the background from the previous frame
            // per its disposal code, then the current image's indices mapped through _act, placed
            // at (_ix, _iy) and clipped to the canvas.
            var pixels = new int[_width * _height];

            // Fill in starting image contents based on last image's dispose code
            if (_lastDispose > 0)
            {
                // Disposal 3 restores the frame before the previous one. FrameCount already
                // includes the current frame here, so with FrameCount 4 (current index 3) n is 2
                // and GetFrame(1) is used; with 2 or fewer frames the canvas starts empty (all
                // zero, fully transparent).
                if (_lastDispose == 3)
                {
                    // Use image before last
                    var n = FrameCount - 2;
                    _lastBitmap = n > 0 ? GetFrame(n - 1) : null;
                }

                // Disposal 1 keeps the previous frame as it is; with no previous bitmap the array
                // stays zero.
                if (_lastBitmap != null)
                {
                    _lastBitmap.GetPixels(pixels, 0, _width, 0, 0, _width, _height);
                    // Copy pixels
                    if (_lastDispose == 2)
                    {
                        // Fill last image rect area with background color
                        int c = 0;
                        // The clear color is transparent 0 when the current frame declares a
                        // transparent index, otherwise the background color saved with the
                        // previous frame.
                        if (!_transparency)
                        {
                            c = _lastBgColor;
                        }

                        // Columns are clamped to the canvas and rows outside it are skipped, so a
                        // previous rectangle extending past the edges only clears its visible
                        // part; if endX is not above startX nothing is written.
                        int startX = Math.Max(_lrx, 0);
                        int endX = Math.Min(_lrx + _lrw, _width);
                        for (int i = 0; i < _lrh; i++)
                        {
                            int row = _lry + i;
                            if (row < 0 || row >= _height)
                            {
                                continue;
                            }
                            int n1 = row * _width + startX;
                            int n2 = row * _width + endX;
                            for (int k = n1; k < n2; k++)
                            {
                                pixels[k] = c;
                            }
                        }
                    }
                }
            }

            // Copy each source line to the appropriate place in the destination
            int pass = 1;
            int inc = 8;
            int iline = 0;
            for (int i = 0; i < _ih; i++)
            {
                int line = i;
                if (_interlace)
                {
                    if (iline >= _ih)
                    {
                        pass++;
                        switch (pass)
                        {
                            case 2:
                                iline = 4;
                                break;
                            case 3:
                                iline = 2;
                                inc = 4;
                                break;
                            case 4:
                                iline = 1;
                                inc = 2;
                                break;
                        }
                    }
                    line = iline;
                    iline += inc;
                }
                // Image rows are offset by the image's top position; rows outside the canvas are
                // dropped.
                line += _iy;
                if (line >= 0 && line < _height)
                {
                    int k = line * _width;
                    int dx = k + _ix; // Start of line in dest
                    int dlim = dx + _iw; // End of dest line
                    // Clip the right end of the row to the canvas width.
                    if ((k + _width) < dlim)
                    {
                        dlim = k + _width; // Past dest edge
                    }
                    int sx = i * _iw; // Start of line in source
                    // If the image starts left of the canvas, that many source pixels are skipped
                    // so source and destination stay aligned.
                    if (dx < k)
                    {
                        sx += k - dx; // Before dest edge
                        dx = k;
                    }
                    while (dx < dlim)
                    {
                        // Map color and insert in destination
                        int index = (_pixels[sx++]) & 0xff;
                        int c = _act[index];
                        // A zero entry, either the transparent index zeroed in ReadBitmap or a
                        // table slot past the colors read, leaves the pixel from the previous
                        // frame visible.
                        if (c != 0)
                        {
                            pixels[dx] = c;
                        }

                        dx++;
                    }
                }
            }

            // The finished array becomes a new bitmap assigned to _image, which ReadBitmap stores
            // in the frame list; Argb4444 keeps 4 bits per channel, so colors are quantized.
            _image = Bitmap.CreateBitmap(pixels, _width, _height, Bitmap.Config.Argb4444);
        }

        /// <summary>
        /// Gets the specified bitmap.
        /// </summary>
        /// <returns>The frame.</returns>
        public Bitmap GetFrame(int frame)
        {
            // Indices wrap modulo FrameCount (with 5 frames, 7 gives frame 2); C#'s % keeps the
            // sign, so the index must not be negative. Returns null before any frame is decoded.
            if (FrameCount <= 0)
            {
                return null;
            }
            var n = frame % FrameCount;
            return _frames[n].Image;
        }

        /// <summary>
        /// Read GIF file from stream
        /// </summary>
        /// <param name="inputStream">Input stream.</param>
        public int Read(Stream inputStream)
        {
            // Decodes the header and the content only up to the first image, because _readComplete
            // is still false during this call; the stream is kept for Complete. The return value
            // is one of the STATUS_* codes.
            Init();
            if (inputStream != null)
            {
                _inputStream = inputStream;
                ReadHeader();
                if (!Err())
                {
                    ReadContents();
                    if (FrameCount < 0)
                    {
                        _status = STATUS_FORMAT_ERROR;
                    }
                }
            }
            else
            {
                _status = STATUS_OPEN_ERROR;
            }
            // From here on ReadContents no longer returns after an image, so a later Complete
            // reads through to the terminator.
            _readComplete = true;
            return _status;
        }

        public void Complete()
        {
            // Resumes parsing at the stream's current position and decodes the remaining frames;
            // it depends on Read having stored the stream first. If Read already recorded an
            // error, the loop exits at once. Close failures are ignored.
            ReadContents();
            try
            {
                _inputStream.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes LZW image data into pixel array.
        /// </summary>
        private void DecodeBitmapData()
        {
            // Decodes the image's LZW-compressed sub-blocks into one palette index per pixel in
            // _pixels, row-major and _iw wide. Buffers are allocated once and reused; _pixels only
            // grows, so it may be longer than this frame needs.
            var npix = (_iw * _ih);

            // Allocate new pixel array
            if (_pixels == null || _pixels.Length < npix)
            {
                _pixels = new byte[npix];
            }
            if (_prefix == null)
            {
                _prefix = new short[MAX_STACK_SIZE];
            }
            if (_suffix == null)
            {
                _suffix = new byte[MAX_STACK_SIZE];
            }
            if (_pixelStack == null)
            {
                _pixelStack = new byte[MAX_STACK_SIZE + 1];
            }
            // The first byte is the minimum code size. For a value of 8: clear code 256,
            // end-of-information 257, first free table entry 258, initial code width 9 bits and
            // mask 511.
            int data_size = Read(), clear = 1 << data_size, end_of_information = clear + 1, avail = clear + 2, old_code = -1, code_size = data_size + 1;
            int code_mask = (1 << code_size) - 1;
            // Root codes map to themselves as single bytes.
            for (int code = 0; code < clear; code++)
            {
                _prefix[code] = 0;
                _suffix[code] = (byte)code;
            }
            int datum = 0, first = 0, top = 0, pi = 0, bits = 0, count = 0, bi = 0, c = 0;
            // Decoded strings come out last byte first, so they are pushed onto _pixelStack and
            // popped one byte per output pixel; a new code is read only when the stack is empty.
            while (c < npix)
            {
                if (top == 0)
                {
                    // Bytes are accumulated least-significant bit first, so a code may span block
                    // boundaries.
                    if (bits < code_size)
                    {
                        // Load bytes until there are enough bits for a code
                        if (count == 0)
                        {
                            // Read a new data block
                            count = ReadBlock();
                            // Missing or empty data ends decoding; unfilled pixels are zeroed
                            // below.
                            if (count <= 0)
                            {
                                break;
                            }
                            bi = 0;
                        }
                        datum += (_block[bi] & 0xff) << bits;
                        bits += 8;
                        bi++;
                        count--;
                        continue;
                    }
                    // Get the next code
                    int code = datum & code_mask;
                    datum >>= code_size;
                    bits -= code_size;

                    // Interpret the code
                    if ((code > avail) || (code == end_of_information))
                    {
                        break;
                    }
                    if (code == clear)
                    {
                        // Reset decoder
                        code_size = data_size + 1;
                        code_mask = (1 << code_size) - 1;
                        avail = clear + 2;
                        old_code = -1;
                        continue;
                    }
                    // The first code after a reset is a root code; it is output directly and
                    // nothing is added to the table.
                    if (old_code == -1)
                    {
                        _pixelStack[top++] = _suffix[code];
                        old_code = code;
                        first = code;
                        continue;
                    }
                    int in_code = code;
                    // A code equal to the next free entry is not yet in the table: its string is
                    // the previous string plus that string's first byte, so the first byte is
                    // pushed and decoding continues from the previous code.
                    if (code == avail)
                    {
                        _pixelStack[top++] = (byte)first;
                        code = old_code;
                    }
                    // Walk the prefix chain down to the root, pushing each suffix byte.
                    while (code > clear)
                    {
                        _pixelStack[top++] = _suffix[code];
                        code = _prefix[code];
                    }
                    first = _suffix[code] & 0xff;
                    // Once all 4096 entries are used, decoding stops instead of adding more.
                    if (avail >= MAX_STACK_SIZE)
                    {
                        break;
                    }
                    // The new table entry is the previous code's string followed by the first byte
                    // of the current string.
                    _pixelStack[top++] = (byte)first;
                    _prefix[avail] = (short)old_code;
                    _suffix[avail] = (byte)first;
                    avail++;
                    // When the next free entry reaches the current mask's power of two, the code
                    // width grows by one bit: at avail 512 with mask 511, the width becomes 10 and
                    // the mask 511 + 512 = 1023. Growth stops once avail reaches 4096.
                    if (((avail & code_mask) == 0) && (avail < MAX_STACK_SIZE))
                    {
                        code_size++;
                        code_mask += avail;
                    }
                    old_code = in_code;
                }
                // Pop a pixel off the pixel stack
                top--;
                _pixels[pi++] = _pixelStack[top];
                c++;
            }
            // If data ended early, the rest of the frame uses palette index 0.
            for (c = pi; c < npix; c++)
            {
                _pixels[c] = 0; // Clear missing pixels
            }
        }

        private bool Err()
        {
            return _status != STATUS_OK;
        }

        /// <summary>
        /// Initializes or re-initializes reader
        /// </summary>
        private void Init()
        {
            // Resets status, frame list and color tables before a new read; per-frame fields such
            // as the previous disposal code are not reset here.
            _status = STATUS_OK;
            FrameCount = 0;
            _frames = new List<GifFrame>();
            _gct = null;
            _lct = null;
        }

        /// <summary>
        /// Reads a single byte from the input stream.
        /// </summary>
        private int Read()
        {
            // Returns the next byte as 0 to 255, or -1 at end of stream per Stream.ReadByte, which
            // is not flagged here; an exception sets a format error and yields 0.
            var curByte = 0;
            try
            {
                curByte = _inputStream.ReadByte();
            }
            catch (Exception)
            {
                _status = STATUS_FORMAT_ERROR;
            }
            return curByte;
        }

        /// <summary>
        /// Reads next variable length block from input.
        /// </summary>
        /// <returns>number of bytes stored in "buffer"</returns>
        private int ReadBlock()
        {
            // The length prefix (0 to 255) is read first; 0 marks the end of a sub-block sequence
            // and returns 0. At end of stream the prefix is -1, which also returns 0 and stops the
            // Skip and ReadNetscapeExt loops.
            _blockSize = Read();
            var n = 0;
            if (_blockSize > 0)
            {
                try
                {
                    // Stream.Read may return fewer bytes than requested, so reading repeats until
                    // the block is full or the stream ends.
                    while (n < _blockSize)
                    {
                        var count = _inputStream.Read(_block, n, _blockSize - n);
                        if (count <= 0)
                        {
                            break;
                        }
                        n += count;
                    }
                }
                catch (Exception)
                {
                }

                // A short block is a format error; the bytes read so far are still returned.
                if (n < _blockSize)
                {
                    _status = STATUS_FORMAT_ERROR;
                }
            }
            return n;
        }

        /// <summary>
        /// Reads color table as 256 RGB integer values
        /// </summary>
        /// <param name="ncolors">int number of colors to read.</param>
        /// <returns>int array containing 256 colors (packed ARGB with full alpha).</returns>
        private int[] ReadColorTable(int ncolors)
        {
            // Each color takes three bytes: red, green, blue.
            var nbytes = 3 * ncolors;
            int[] tab = null;
            var c = new byte[nbytes];
            var n = 0;
            try
            {
                while (n < nbytes)
                {
                    var count = _inputStream.Read(c, n, nbytes - n);
                    if (count <= 0)
                    {
                        break;
                    }
                    n += count;
                }
            }
            catch (Exception)
            {
            }
            if (n < nbytes)
            {
                _status = STATUS_FORMAT_ERROR;
            }
            else
            {
                // Entries past ncolors stay 0, so any byte index 0 to 255 is a valid lookup in
                // SetPixels.
                tab = new int[256]; // Max size to avoid bounds checks
                var i = 0;
                var j = 0;
                while (i < ncolors)
                {
                    int r = ((int)c[j++]) & 0xff;
                    int g = ((int)c[j++]) & 0xff;
                    int b = ((int)c[j++]) & 0xff;
                    // Packs with full alpha; for example r=255, g=128, b=0 gives 0xFFFF8000.
                    tab[i++] = unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;
                }
            }
            return tab;
        }

        /// <summary>
        /// Main file parser. Reads GIF content blocks.
        /// </summary>
        private void ReadContents()
        {
            // Read GIF file content blocks
            var done = false;
            // The loop ends at the terminator byte or on any error; an unknown byte, including the
            // -1 at end of stream, is a format error.
            while (!(done || Err()))
            {
                int code = Read();
                switch (code)
                {
                    case 0x2C: // image separator
                        ReadBitmap();
                        // During Read(Stream) parsing pauses after the first image; Complete later
                        // resumes from here.
                        if (!_readComplete)
                        {
                            return;
                        }
                        break;
                    case 0x21: // extension
                        code = Read();
                        switch (code)
                        {
                            case 0xf9: // graphics control extension
                                ReadGraphicControlExt();
                                break;
                            case 0xff: // application extension
                                // The first sub-block of an application extension is its 11-byte
                                // identifier.
                                ReadBlock();
                                var app = "";
                                for (int i = 0; i < 11; i++)
                                {
                                    app += ((char)_block[i]).ToString();
                                }
                                if (app.Equals("NETSCAPE2.0"))
                                {
                                    // Reads the remaining sub-blocks, picking up the loop count.
                                    ReadNetscapeExt();
                                }
                                else
                                {
                                    Skip(); // don't care
                                }
                                break;
                            // Comment (0xFE) and plain text (0x01) extensions are skipped like any
                            // other label.
                            case 0xfe:
                                Skip();
                                break;
                            case 0x01:
                                Skip();
                                break;

                            default: // uninteresting extension
                                Skip();
                                break;
                        }
                        break;
                    case 0x3b: // terminator
                        done = true;
                        break;

                    default:
                        _status = STATUS_FORMAT_ERROR;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads Graphics Control Extension values
        /// </summary>
        private void ReadGraphicControlExt()
        {
            // Consumes the six bytes of the extension in order: size, packed flags, two delay
            // bytes, transparent index, terminator.
            Read(); // block size
            int packed = Read(); // packed fields
            // Bits 2 to 4 hold the disposal method; bit 0 holds the transparency flag.
            _dispose = (packed & 0x1c) >> 2; // disposal method
            if (_dispose == 0)
            {
                _dispose = 1; // elect to keep old image if discretionary
            }
            _transparency = (packed & 1) != 0;
            // Stored in hundredths of a second, so a value of 5 gives 50 ms.
            _delay = ReadShort() * 10; // delay in milliseconds
            _transIndex = Read(); // transparent color index
            Read(); // block terminator
        }

        /// <summary>
        /// Reads GIF file header information.
        /// </summary>
        private void ReadHeader()
        {
            // The signature is six bytes, but only its first three characters are checked.
            string id = "";
            for (var i = 0; i < 6; i++)
            {
                id += ((char)Read()).ToString();
            }
            if (!id.StartsWith("GIF", StringComparison.InvariantCulture))
            {
                _status = STATUS_FORMAT_ERROR;
                return;
            }
            // The global color table follows the logical screen descriptor directly and is read
            // only when its flag is set.
            ReadLsd();
            if (_gctFlag && !Err())
            {
                _gct = ReadColorTable(_gctSize);
                if (_gct != null)
                {
                    // _bgIndex comes from a single byte, so it always indexes inside the 256-entry
                    // table.
                    _bgColor = _gct[_bgIndex];
                }
            }
        }

        /// <summary>
        /// Reads next frame image
        /// </summary>
        private void ReadBitmap()
        {
            // Image descriptor fields, each a little-endian 16-bit value: left, top, width, height
            // within the logical screen.
            _ix = ReadShort(); // (sub)image position & size
            _iy = ReadShort();
            _iw = ReadShort();
            _ih = ReadShort();

            int packed = Read();
            _lctFlag = (packed & 0x80) != 0; // 1 - local color table flag
            // Bits 0 to 2 encode the local table size as 2^(n+1): 0 gives 2 colors, 7 gives 256.
            _lctSize = (int)Math.Pow(2, (packed & 0x07) + 1);
            // 3 - sort flag
            // 4-5 - reserved
            _interlace = (packed & 0x40) != 0; // 2 - interlace flag

            if (_lctFlag)
            {
                _lct = ReadColorTable(_lctSize); // read table
                _act = _lct; // make local table active
            }
            else
            {
                // Without a local table, a background index equal to the transparent index makes
                // the background color transparent for disposal 2.
                _act = _gct; // make global table active
                if (_bgIndex == _transIndex)
                {
                    _bgColor = 0;
                }
            }

            var save = 0;
            // The transparent entry is zeroed only while this frame is built, since _act may be
            // the global table used by later frames; it is restored after the frame is stored.
            if (_transparency && _act != null)
            {
                save = _act[_transIndex];
                _act[_transIndex] = 0; // set transparent color if specified
            }

            if (_act == null)
            {
                _status = STATUS_FORMAT_ERROR; // no color table defined
            }

            if (Err())
            {
                return;
            }

            // Skip consumes any sub-blocks left after decoding, up to the zero-length terminator.
            DecodeBitmapData(); // decode pixel data
            Skip(); // blow off extensions
            if (Err())
            {
                return;
            }

            // Incremented before SetPixels, whose disposal-3 lookup counts the current frame.
            FrameCount++;
            // create texture from current data
            _image = Bitmap.CreateBitmap(_width, _height, Bitmap.Config.Argb4444);
            SetPixels();
            // The frame keeps the delay from this frame's graphic control extension, or 0 when
            // none preceded it.
            _frames.Add(new GifFrame(_image, _delay)); // add texture to array

            if (_transparency)
            {
                _act[_transIndex] = save;
            }
            // Moves this frame's state into the "last" fields and clears per-frame extension
            // values for the next image.
            ResetFrame();
        }

        /// <summary>
        /// Reads Logical Screen Descriptor
        /// </summary>
        private void ReadLsd()
        {
            // Logical screen size
            _width = ReadShort();
            _height = ReadShort();

            // Packed fields
            int packed = Read();
            _gctFlag = (packed & 0x80) != 0; // 1   : global color table flag
            // The global table size is 2 << n for the 3-bit field n, i.e. 2^(n+1): n = 7 gives 256
            // colors.
            _gctSize = 2 << (packed & 7); // 2-4 : color resolution
            // 5   : gct sort flag
            _bgIndex = Read(); // background color index
            _pixelAspect = Read(); // pixel aspect ratio
        }

        /// <summary>
        /// Reads Netscape extension to obtain the loop count.
        /// </summary>
        private void ReadNetscapeExt()
        {
            // Reads sub-blocks until the zero-length terminator; a sub-block starting with 1
            // carries a little-endian 16-bit loop count, so bytes 1, 0x05, 0x00 give 5.
            do
            {
                ReadBlock();
                if (_block[0] == 1)
                {
                    // Loop count sub-block
                    var b1 = ((int)_block[1]) & 0xff;
                    var b2 = ((int)_block[2]) & 0xff;
                    LoopCount = (b2 << 8) | b1;
                }
            } while ((_blockSize > 0) && !Err());
        }

        /// <summary>
        /// Reads next 16-bit value, LSB first
        /// </summary>
        private int ReadShort()
        {
            // Read 16-bit value, LSB first.
            return Read() | (Read() << 8);
        }

        /// <summary>
        /// Resets frame state for reading next image.
        /// </summary>
        private void ResetFrame()
        {
            // Frames without their own graphic control extension get disposal 0, no transparency
            // and delay 0; after such a frame the next one starts from an empty canvas, because
            // SetPixels only copies the previous frame when the code is above 0.
            _lastDispose = _dispose;
            _lrx = _ix;
            _lry = _iy;
            _lrw = _iw;
            _lrh = _ih;
            _lastBitmap = _image;
            _lastBgColor = _bgColor;
            _dispose = 0;
            _transparency = false;
            _delay = 0;
            // The local table belongs to one image only; _gct is kept.
            _lct = null;
        }

        /// <summary>
        /// Skips variable length blocks up to and including next zero length block.
        /// </summary>
        private void Skip()
        {
            // Reads and discards sub-blocks until a zero-length block, end of stream or an error.
            do
            {
                ReadBlock();
            } while ((_blockSize > 0) && !Err());
        }

        /// <summary>
        /// First decoded frame, or null when none has been decoded.
        /// </summary>
        public Bitmap Bitmap
        {
            get { return GetFrame(0); }
        }
    }
}
