using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Registration-free COM for the native data-layer servers: while a call into them runs, the
/// activation context of the side-by-side manifest that lies beside this assembly
/// (Valraria.Model.dll.manifest) is pushed, so the COM classes resolve without registry entries.
/// Where no manifest is deployed, or the platform has no activation contexts, nothing is pushed
/// and the cookie is IntPtr.Zero.
/// </summary>
internal static class RegFreeCOM
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	struct ACTCTX
	{
		public int cbSize;
		public uint dwFlags;
		public string lpSource;
		public ushort wProcessorArchitecture;
		public ushort wLangId;
		public string lpAssemblyDirectory;
		public string lpResourceName;
		public string lpApplicationName;
		public IntPtr hModule;
	}

	[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	static extern IntPtr CreateActCtx(ref ACTCTX actctx);

	[DllImport("kernel32.dll", SetLastError = true)]
	static extern bool ActivateActCtx(IntPtr hActCtx, out IntPtr lpCookie);

	[DllImport("kernel32.dll", SetLastError = true)]
	static extern bool DeactivateActCtx(uint dwFlags, IntPtr lpCookie);

	static readonly IntPtr InvalidHandle = new IntPtr(-1);
	static readonly object sync = new object();
	static IntPtr context = IntPtr.Zero;

	static IntPtr Context
	{
		get
		{
			lock (sync)
			{
				if (context != IntPtr.Zero || Environment.OSVersion.Platform != PlatformID.Win32NT)
					return context;
				var manifest = typeof(RegFreeCOM).Assembly.Location + ".manifest";
				if (!File.Exists(manifest))
					return context;
				var actctx = new ACTCTX { cbSize = Marshal.SizeOf(typeof(ACTCTX)), lpSource = manifest };
				var handle = CreateActCtx(ref actctx);
				context = handle == InvalidHandle ? IntPtr.Zero : handle;
				return context;
			}
		}
	}

	public static IntPtr PushActivationContext()
	{
		var ctx = Context;
		IntPtr cookie;
		if (ctx == IntPtr.Zero || !ActivateActCtx(ctx, out cookie))
			return IntPtr.Zero;
		return cookie;
	}

	public static void PopActivationContext(IntPtr cookie)
	{
		if (cookie != IntPtr.Zero)
			DeactivateActCtx(0, cookie);
	}
}
