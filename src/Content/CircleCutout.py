#!/usr/bin/env python3
"""Writes <outdir>/CircleCutout.xnb: the "CircleCutout" Effect used by UIPieCountdown.

MonoGame's effect compiler (mgfxc) needs Windows, so on Linux the effect is written
by hand: an uncompressed DesktopGL XNB (version 5) holding an MGFX v10 effect for
the OpenGL profile with one GLSL pixel shader. Its single pass has no vertex shader,
so SpriteBatch's own SpriteEffect vertex shader is kept; the pixel shader reads the
varyings that shader writes (vFrontColor, vTexCoord0) and the sprite texture from
texture unit 0. Parameters live in one constant buffer, one vec4 register each:
  c0.xy circleCentrePoint, c1.x pixelSize, c2.x innerCircleRadius, c3.x outerCircleRadius
A texel is kept (texture * sprite colour) when its distance from circleCentrePoint, in
texture coordinates, lies in [inner, outer]; otherwise it is transparent (0,0,0,0).

Usage: python3 CircleCutout.py <outdir>
"""
import os, struct, sys, zlib

GLSL = """#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif
uniform vec4 ps_uniforms_vec4[4];
#define ps_c0 ps_uniforms_vec4[0]
#define ps_c2 ps_uniforms_vec4[2]
#define ps_c3 ps_uniforms_vec4[3]
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	float d = distance(vTexCoord0.xy, ps_c0.xy);
	vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
	gl_FragColor = (d >= ps_c2.x && d <= ps_c3.x) ? c : vec4(0.0);
}
"""

def i32(v): return struct.pack('<i', v)
def u8(v): return struct.pack('<B', v)

def string(s):  # .NET BinaryReader.ReadString: 7-bit encoded length + UTF-8
    b = s.encode('utf-8')
    n, out = len(b), b''
    while n >= 0x80:
        out += u8((n & 0x7F) | 0x80); n >>= 7
    return out + u8(n) + b

def param(name, cls, cols, values):  # class (0 scalar, 1 vector), type 3 = Single
    return (u8(cls) + u8(3) + string(name) + string('') + i32(0)  # semantic, no annotations
            + u8(1) + u8(cols) + i32(0) + i32(0)                  # rows, cols, no elements/members
            + b''.join(struct.pack('<f', v) for v in values))

params = [('circleCentrePoint', 1, 2, [0.5, 0.5]), ('pixelSize', 0, 1, [0.0]),
          ('innerCircleRadius', 0, 1, [0.0]), ('outerCircleRadius', 0, 1, [0.5])]
code = GLSL.encode('ascii')

body = (i32(1) + string('ps_uniforms_vec4') + struct.pack('<h', 16 * len(params))  # 1 constant buffer
        + i32(len(params)) + b''.join(i32(i) + struct.pack('<H', 16 * i) for i in range(len(params)))
        + i32(1)                                     # 1 shader:
        + u8(0) + i32(len(code)) + code              #   pixel shader, GLSL text
        + u8(0) + u8(1) + u8(0) + u8(0)              #   0 samplers, cbuffers [0], 0 attributes
        + i32(len(params)) + b''.join(param(*p) for p in params)
        + i32(1) + string('CircleCutout') + i32(0)   # 1 technique, no annotations
        + i32(1) + string('P0') + i32(0)             #   1 pass, no annotations
        + i32(-1) + i32(0)                           #   no vertex shader, pixel shader 0
        + u8(0) * 3)                                 #   no blend/depth/rasterizer state
mgfx = b'MGFX' + u8(10) + u8(0) + struct.pack('<I', zlib.crc32(body)) + body + b'MGFX'  # v10, OpenGL

content = (u8(1) + string('Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework')
           + i32(0) + u8(0)                        # reader version, 0 shared resources
           + u8(1) + i32(len(mgfx)) + mgfx)        # object via reader #1: int32 size + MGFX
xnb = b'XNBd' + u8(5) + u8(0) + i32(10 + len(content)) + content  # DesktopGL, v5, uncompressed

outdir = sys.argv[1] if len(sys.argv) > 1 else '.'
os.makedirs(outdir, exist_ok=True)
with open(os.path.join(outdir, 'CircleCutout.xnb'), 'wb') as f:
    f.write(xnb)
