#!/usr/bin/env bash
# Checks each stand-in on its own (not a test of the program): the motor controller answers a
# register write/read and an identify sent through Mono's SerialPort (via the pty shim) with the
# project's PacketSerialSender/PacketSerialReceiver; the SDL stand-in is loaded through the dllmap by
# an assembly named Nodes with the SDL.DLL imports of SdlNative.cs; xdg-open writes its log; mautil
# builds a repository. Needs bin/Mellenia.PluginApi.dll and bin/PidController.dll.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd); bin=$(cd "$here/../bin" && pwd)
t=$(mktemp -d); dev=; trap 'kill $dev 2>/dev/null || true; rm -rf "$t"' EXIT
make -s -C "$here"

cat > "$t/Serial.cs" <<'EOF'
using System; using System.Collections.Generic; using System.IO.Ports; using System.Threading;
using Mellenia.PluginApi.SerialPorts;
class Port : ISerialPort {
  public SerialPort P; List<byte> got = new List<byte>();
  public void GetNewData() { Thread.Sleep(300); while (P.BytesToRead > 0) got.Add((byte)P.ReadByte()); }
  public int ByteCount => got.Count; public byte PeekByte(int i) => got[i]; public IEnumerable<byte> Bytes => got;
  public bool IsBroken => false; public void SendData(byte[] d, int i, int n) => P.Write(d, i, n);
}
class Serial { static void Main(string[] a) {
  var port = new Port { P = new SerialPort(a[0], 9600) }; port.P.Open();
  PacketSerialSender.SendLongPacket(port, 128, 0, new byte[] { 2, 4, 1, 72 }); // write register 260 = 200
  PacketSerialSender.SendLongPacket(port, 128, 1, new byte[] { 2, 4 });        // read register 260
  PacketSerialSender.SendShortPacket(port, 128, 126, 0);                        // identify
  port.GetNewData();
  var rx = new PacketSerialReceiver(128); rx.ReadBytesFrom(port); byte[] p; var s = new List<string>();
  while (rx.GetPacket(true, out p)) s.Add(string.Join(",", p));
  Console.WriteLine(string.Join(" ", s));
}}
EOF
cat > "$t/Joy.cs" <<'EOF'
using System; using System.Runtime.InteropServices;
class Joy {
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern int SDL_Init(int f);
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern int SDL_NumJoysticks();
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern IntPtr SDL_JoystickOpen(int i);
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern IntPtr SDL_JoystickName(int i);
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern short SDL_JoystickGetAxis(IntPtr j, int a);
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern byte SDL_JoystickGetButton(IntPtr j, int b);
  [DllImport("SDL.DLL", CallingConvention = CallingConvention.Cdecl)] static extern byte SDL_JoystickGetHat(IntPtr j, int h);
  static void Main() {
    SDL_Init(0x100220); var j = SDL_JoystickOpen(0);
    Console.WriteLine(SDL_NumJoysticks() + " " + Marshal.PtrToStringAnsi(SDL_JoystickName(0)) + " " + SDL_JoystickGetAxis(j, 1)
      + " " + SDL_JoystickGetButton(j, 1) + " " + SDL_JoystickGetHat(j, 0));
  }
}
EOF
mcs -nologo -out:"$t/Serial.exe" -r:System.dll -r:"$bin/Mellenia.PluginApi.dll" "$t/Serial.cs"
mcs -nologo -out:"$t/Nodes.exe" "$t/Joy.cs"   # named Nodes: the map is Nodes.dll's
cp "$bin/Mellenia.PluginApi.dll" "$t/"

python3 "$here/motor_device.py" --link "$t/tty" --log "$t/device.log" --id 5,2 > /dev/null & dev=$!
for _ in $(seq 50); do [ -e "$t/tty" ] && break; sleep 0.1; done
got=$(LD_PRELOAD="$here/build/ptyshim.so" mono "$t/Serial.exe" "$t/tty")
[ "$got" = "200 5,2" ] && grep -q "read register=260 value=200" "$t/device.log" && echo "motor device + pty shim: ok" || { echo "motor device: FAILED ($got)"; cat "$t/device.log"; exit 1; }

printf 'Test stick | 0 -32768 | 0 1 | 8\n' > "$t/joy.txt"
got=$(MONO_CFG_DIR="$here/build/monocfg" MELLENIA_JOYSTICK_FILE="$t/joy.txt" mono "$t/Nodes.exe")
[ "$got" = "1 Test stick -32768 1 8" ] && echo "joystick: ok" || { echo "joystick: FAILED ($got)"; exit 1; }

MELLENIA_BROWSER_LOG="$t/browser.log" "$here/xdg-open" https://example.invalid/
[ "$(cat "$t/browser.log")" = https://example.invalid/ ] && echo "xdg-open: ok" || { echo "xdg-open: FAILED"; exit 1; }

url=$("$here/make-addin-repo.sh" "$t/repo" 2>/dev/null | tail -n 1)
[ -f "${url#file://}/main.mrep" ] && ls "${url#file://}"/*.mpack > /dev/null && echo "add-in repository: ok ($url)" || { echo "add-in repository: FAILED"; exit 1; }
