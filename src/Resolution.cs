/*
 * Keeps the back-buffer size (Width, Height), a virtual design resolution and a uniform Scale
 * between them, and applies size and full-screen changes to a stored GraphicsDeviceManager. Init
 * must run before the setters, since each one ends in ApplyResolutionSettings, which writes to
 * that device manager. The virtual size should be non-zero before any aspect ratio is used.
 * Changes only flag the matrix dirty, and TransformationMatrix rebuilds it from the current
 * viewport on its next read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrareVik.Sudoku.Shared
{
    /// <summary>
    /// Helper for resolution, viewport and virtual resolution.
    /// </summary>
    public static class Resolution
    {
        static bool _dirtyMatrix = true;
        static GraphicsDeviceManager _device;
        static Matrix _scaleMatrix;

        public static float Scale { get; set; }
        
        public static int VirtualWidth { get; private set; }
        public static int VirtualHeight { get; private set; }
        public static Vector2 ScreenCenter { get { return new Vector2(ScreenWidth/2f, ScreenHeight/2f); } }
        /// <summary>
        /// Left and Right bound a VirtualWidth-wide strip centred in screen space. For a screen
        /// 1600 virtual units wide and a virtual width of 1280, Left is 160 and Right is 1440.
        /// </summary>
        public static int Left { get { return (int)(ScreenWidth/2f - VirtualWidth/2f); } }
        public static int Right { get { return (int)(ScreenWidth/2f + VirtualWidth/2f); } }

        /// <summary>
        /// Back-buffer size expressed in virtual units, which is why it divides by Scale.
        /// </summary>
        public static int ScreenWidth { get { return (int)(Width/Scale); } }
        public static int ScreenHeight {  get { return (int)(Height/ Scale); } }

        public static float VerticalOffsetScale { get { return (float)ScreenHeight / VirtualHeight; } }
        public static float HorizontalOffsetScale { get { return (float)ScreenWidth / VirtualWidth;} }

        public static bool IsFullScreen { get; private set; }
        public static int Width { get; set; }
        public static int Height { get; set; }
        static float VirtualAspectRatio { get { return (float)VirtualWidth / VirtualHeight; } }
        public static Matrix TransformationMatrix
        {
            get
            {
                if (_dirtyMatrix) RecreateScaleMatrix();

                return _scaleMatrix;
            }
        }

        /// <summary>
        /// Takes the device manager's preferred size as the starting resolution. In windowed mode,
        /// applying the settings then recomputes Width from Height and the virtual aspect ratio.
        /// </summary>
        public static void Init(ref GraphicsDeviceManager device)
        {
            Width = device.PreferredBackBufferWidth;
            Height = device.PreferredBackBufferHeight;

            _device = device;
            _dirtyMatrix = true;
            RecreateScaleMatrix();

            ApplyResolutionSettings();
        }

        /// <summary>
        /// The computed side is truncated: with a 1280×720 virtual size, a height of 1000 gives a
        /// width of 1777.
        /// </summary>
        public static void SetResolutionBasedOnHeight(int height, bool fullScreen)
        {
            SetResolution((int)(height * VirtualAspectRatio), height, fullScreen);
        }

        public static void SetResolutionBasedOnWidth(int width, bool fullScreen)
        {
            SetResolution(width, (int)(width / VirtualAspectRatio), fullScreen);
        }

        public static void SetResolution(int width, int height, bool fullScreen)
        {
            Width = width;
            Height = height;
            IsFullScreen = fullScreen;

            ApplyResolutionSettings();
        }

        public static void SetResolutionFullScreen()
        {
            Width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            Height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            IsFullScreen = true;

            ApplyResolutionSettings();

        }
        /// <summary>
        /// Steps up to the smallest supported height that is above the current Height and no taller
        /// than the desktop, wrapping to the smallest supported height when none qualifies. With
        /// modes 600, 768 and 1080 and a 1080 desktop, a current height of 720 picks 768, and 1080
        /// wraps to 600.
        /// </summary>
        public static void SetNextResolution(bool fullScreen = false)
        {
            IsFullScreen = fullScreen;

            int height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            int minHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            bool found = false;
            foreach (var supportedDisplayMode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (supportedDisplayMode.Height > Height && supportedDisplayMode.Height <= height)
                {
                    height = supportedDisplayMode.Height;
                    found=true;
                }

                if (supportedDisplayMode.Height < minHeight) 
                    minHeight = supportedDisplayMode.Height;
            }

            if(!found) 
                height = minHeight;

            Height = height;
            Width = (int)(System.Math.Round(Height * VirtualAspectRatio));

            ApplyResolutionSettings();
        }

        /// <summary>
        /// Mirror of SetNextResolution: picks the largest supported height below the current one
        /// and no lower than 480, and otherwise wraps to the desktop height. With modes 600, 768
        /// and 1080, a current height of 600 wraps to the desktop height.
        /// </summary>
        public static void SetPrevResolution(bool fullScreen = false)
        {
            IsFullScreen = fullScreen;

            int height = 480;
            bool found = false;
            foreach (var supportedDisplayMode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (supportedDisplayMode.Height < Height && supportedDisplayMode.Height >= height)
                {
                    height = supportedDisplayMode.Height;
                    found = true;
                }
            }

            if (!found) 
                height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            Height = height;
            Width = (int)(Height * VirtualAspectRatio);

            ApplyResolutionSettings();
        }

        public static void SetVirtualResolution(int width, int height)
        {
            VirtualWidth = width;
            VirtualHeight = height;
            
            _dirtyMatrix = true;
        }
        
        /// <summary>
        /// A windowed size is applied only if it fits within the desktop mode; otherwise the device
        /// keeps its previous buffer, and the read-back below resets Width and Height to it. In
        /// full screen the requested size is applied once for every supported mode at least that
        /// tall, so nothing is applied when no mode is that tall.
        /// </summary>
        static void ApplyResolutionSettings()
        {
            if (!IsFullScreen)
            {
                if (Width > 0 && Width <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width &&
                    Height > 0 && Height <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height)
                {
                    _device.PreferredBackBufferWidth = Width;
                    _device.PreferredBackBufferHeight = Height;
                    _device.IsFullScreen = IsFullScreen;
                    _device.ApplyChanges();
                }
            }
            else
            {
                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if (dm.Height >= Height)
                    {
                        _device.PreferredBackBufferWidth = Width;
                        _device.PreferredBackBufferHeight = Height;
                        _device.IsFullScreen = IsFullScreen;
                        _device.ApplyChanges();
                    }
                }
            }

            _dirtyMatrix = true;

            // Height is always read back from the device. In windowed mode, Width is then forced
            // to Height times the virtual aspect ratio and applied again, so a 1280×1000 request
            // with a 16:9 virtual size ends up at 1778×1000.
            Height = _device.PreferredBackBufferHeight;
            if(IsFullScreen)
            {
                Width = _device.PreferredBackBufferWidth;
            }
            else
            {
                Width = (int)System.Math.Round(Height * VirtualAspectRatio);
                _device.PreferredBackBufferWidth = Width;
                _device.ApplyChanges();
            }
        }

        public static void BeginDraw()
        {
            FullViewport();
        }

        static void FullViewport()
        {
            Viewport vp = new Viewport();
            vp.X = vp.Y = 0;
            vp.Width = Width;
            vp.Height = Height;
            _device.GraphicsDevice.Viewport = vp;
        }

        /// <summary>
        /// Fits the virtual size into the current viewport along whichever axis is tighter, keeping
        /// the scale uniform. A 1920×1200 viewport (ratio 1.6) against 1280×720 (about 1.78) is
        /// limited by width, giving Scale 1.5, and 1920×800 would be limited by height at 800/720.
        /// </summary>
        public static void RecreateScaleMatrix()
        {

            _dirtyMatrix = false;

            var viewportAspectRatio = (float)_device.GraphicsDevice.Viewport.Width / _device.GraphicsDevice.Viewport.Height;
            var virtualViewRatio = (float)VirtualWidth / VirtualHeight;

            if (viewportAspectRatio < virtualViewRatio)
                Scale = (float)_device.GraphicsDevice.Viewport.Width / VirtualWidth;
            else
                Scale = (float)_device.GraphicsDevice.Viewport.Height / VirtualHeight;

            _scaleMatrix = Matrix.CreateScale(Scale, Scale, 1f);
        }



        /// <summary>
        /// Builds a viewport with the virtual aspect ratio centred in the back buffer, using full
        /// width when that fits and full height otherwise. For 1920×1200 at 16:9 the height rounds
        /// to 1080, so Y becomes 600 - 540 = 60. Only the full-height branch marks the scale matrix
        /// dirty.
        /// </summary>
        static void ResetViewport()
        {

            float targetAspectRatio = VirtualAspectRatio;
            // figure out the largest area that fits in this resolution at the desired aspect ratio
            int width = _device.PreferredBackBufferWidth;
            int height = (int)(width / targetAspectRatio + .5f);
            bool changed = false;

            if (height > _device.PreferredBackBufferHeight)
            {
                height = _device.PreferredBackBufferHeight;
                // PillarBox
                width = (int)(height * targetAspectRatio + .5f);
                changed = true;
            }

            // set up the new viewport centered in the backbuffer
            var viewport = new Viewport();
            viewport.X = _device.PreferredBackBufferWidth / 2 - width / 2;
            viewport.Y = _device.PreferredBackBufferHeight / 2 - height / 2;
            viewport.Width = width;
            viewport.Height = height;
            viewport.MinDepth = 0;
            viewport.MaxDepth = 1;

            if (changed) _dirtyMatrix = true;

            _device.GraphicsDevice.Viewport = viewport;
        }
    }
}
