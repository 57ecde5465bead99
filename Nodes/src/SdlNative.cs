using System;
using System.Runtime.InteropServices;

namespace Nodes
{
	internal static class SdlNative
	{
		static bool m_Initialized;
		/// <summary>
		/// Every import uses Cdecl to match the calling convention SDL exports.
		/// </summary>
		[DllImport("SDL.DLL",EntryPoint="SDL_Init",CallingConvention=CallingConvention.Cdecl)]
		public static extern int Init(int _bitfield);
		public static bool IsInitialized{ get { return m_Initialized; } private set { m_Initialized = value; } }
		static SdlNative()
		{
			try
			{
				// Running this in the static constructor means SDL is initialised once, before the
				// first call to any member of this class.
				IsInitialized = (0 == Init(0x100220));
			}
			catch (Exception)
			{
				IsInitialized = false;
			}
		}
		
		[DllImport("SDL.DLL",EntryPoint="SDL_NumJoysticks",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NumJoysticks();
		
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickOpen",CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr JoystickOpen(int _device_index);
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickClose",CallingConvention=CallingConvention.Cdecl)]
		public static extern void JoystickClose(IntPtr _joystick);
		
		/// <summary>
		/// The returned pointer refers to a native string and must be marshalled by the caller.
		/// </summary>
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickName",CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr JoystickName(int _device_index);
		
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickGetAxis",CallingConvention=CallingConvention.Cdecl)]
		public static extern Int16 JoystickGetAxis(IntPtr _joystick, int _axis);

		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickNumAxes",CallingConvention=CallingConvention.Cdecl)]
		public static extern int JoystickNumAxes(IntPtr _joystick);

		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickGetButton",CallingConvention=CallingConvention.Cdecl)]
		public static extern byte JoystickGetButton(IntPtr _joystick, int _button);
		
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickNumButtons",CallingConvention=CallingConvention.Cdecl)]		
		public static extern int JoystickNumButtons(IntPtr _joystick);
		
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickGetHat",CallingConvention=CallingConvention.Cdecl)]		
		public static extern byte JoystickGetHat(IntPtr _device, int _hat);
		
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickNumHats",CallingConvention=CallingConvention.Cdecl)]		
		public static extern int JoystickNumHats(IntPtr _joystick);
		
		[DllImport("SDL.DLL",EntryPoint="SDL_JoystickUpdate",CallingConvention=CallingConvention.Cdecl)]		
		public static extern void JoystickUpdate();
	}
    /// <summary>
    /// Two Dimensional vector struct
    /// </summary>
    public struct Vector2: IEquatable<Vector2>
    {
        public double X;
        public double Y2;

        public Vector2(double _x, double _y)
        {
            X = _x;
            Y2 = _y;
        }

        public bool Equals(Vector2 other)
        {
            // Uses exact double comparison, so a NaN component makes a vector unequal to itself.
            return (X == other.X && Y2 == other.Y2);
        }

        public override bool Equals(Object other)
        {
            if (other is Vector2)
            {
                return Equals((Vector2)other);
            }
            else
                return false;
        }

        /// <summary>
        /// Rotates a quarter turn counterclockwise, so (1, 0) becomes (0, 1); the length is
        /// unchanged.
        /// </summary>
        public Vector2 Perpendicular()
        {
            return new Vector2(-Y2, X);
        }

        public static double Dot(Vector2 v1, Vector2 v2)
        {
            return (v1.X * v2.X + v1.Y2 * v2.Y2);
        }

        /// <summary>
        /// Same as default(Vector2), with both components 0.
        /// </summary>
        public static readonly Vector2 Zero = new Vector2();

        /// <summary>
        /// Equal vectors give equal hashes, but any vector with X equal to Y2 hashes the same as
        /// Zero.
        /// </summary>
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y2.GetHashCode();
        }

        public double Length
        {
            get
            {
                return Math.Sqrt(X * X + Y2 * Y2);
            }
        }

        /// <summary>
        /// Avoids the square root when only comparing lengths.
        /// </summary>
        public double LengthSquared
        {
            get
            {
                return (X * X + Y2 * Y2);
            }
        }

        public Vector2 Normalized()
        {
            // A zero vector has no direction, so it is returned as is instead of dividing by a
            // zero length.
            if (X == 0 && Y2 == 0)
                return this;
            else
                return this / Length;
        }

        public static Vector2 operator +(Vector2 vec1, Vector2 vec2)
        {
            return new Vector2(vec1.X + vec2.X, vec1.Y2 + vec2.Y2);
        }

        public static Vector2 operator -(Vector2 vec1, Vector2 vec2)
        {
            return new Vector2(vec1.X - vec2.X, vec1.Y2 - vec2.Y2);
        }

        public static Vector2 operator *(Vector2 vec, double a)
        {
            return new Vector2(vec.X * a, vec.Y2 * a);
        }

        /// <summary>
        /// Multiplies by the reciprocal; dividing by 0 yields infinite or NaN components rather
        /// than throwing.
        /// </summary>
        public static Vector2 operator /(Vector2 vec, double a)
        {
            return vec * (1.0 / a);
        }

        public static bool operator ==(Vector2 vec1, Vector2 vec2)
        {
            return vec1.Equals(vec2);
        }

        public static bool operator !=(Vector2 vec1, Vector2 vec2)
        {
            return !(vec1.Equals(vec2));
        }
    }
}
