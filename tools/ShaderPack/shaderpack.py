#!/usr/bin/env python3
"""Packs GLSL pixel shaders into MonoGame DesktopGL effect .xnb files.

Usage: python3 tools/ShaderPack/shaderpack.py [file.glsl ...]
With no arguments every src/Content/Shaders/*.glsl is packed. Each
<Name>.glsl is written to <Name>.xnb beside it, loadable with
Content.Load<Effect>("Shaders/<Name>").

The GLSL is a fragment shader meant to run with SpriteBatch's own vertex
shader (it may read 'varying vec4 vTexCoord0;' and 'varying vec4 vFrontColor;').
Every uniform is declared on one line with a comment saying what it is:

    uniform sampler2D Name;   // texture N
    uniform vec4 Name;        // float
    uniform vec4 Name[15];    // vec2

A sampler reads texture slot N (GraphicsDevice.Textures[N]) and gets a
Texture2D effect parameter of the same name. MonoGame's EffectPass.Apply
binds that parameter's value to slot N, so it must be set (slot 0 is the
exception: SpriteBatch binds the drawn texture after the pass is applied).

A vec4 uniform is an effect parameter of the type in its comment (float,
vec2, vec3 or vec4), optionally an array. It is declared vec4 because
MonoGame uploads each parameter element as a whole vec4 register
(glUniform4fv): a float is read as .x, a vec2 as .xy.

The output depends only on the source bytes.
"""

import glob
import os
import re
import struct
import sys
import zlib

MGFX_VERSION = 10          # the MGFX version MonoGame 3.8.x reads
PROFILE_OPENGL = 0
READER = "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework"

# EffectParameterClass / EffectParameterType values
CLASS_SCALAR, CLASS_VECTOR, CLASS_OBJECT = 0, 1, 3
TYPE_SINGLE, TYPE_TEXTURE2D = 3, 7
COLUMNS = {"float": 1, "vec2": 2, "vec3": 3, "vec4": 4}

UNIFORM = re.compile(r"^\s*uniform\s+(\w+)\s+(\w+)\s*(?:\[\s*(\d+)\s*\])?\s*;\s*//\s*(\w+)\s*(\d*)")


def string(s):
    """A BinaryWriter string: 7-bit encoded length, then the bytes."""
    data = s.encode("utf-8")
    return varint(len(data)) + data


def varint(n):
    out = bytearray()
    while n >= 0x80:
        out.append((n & 0x7F) | 0x80)
        n >>= 7
    out.append(n)
    return bytes(out)


def parse(path, source):
    """Returns (samplers, params): [(name, slot)], [(name, kind, count)]."""
    samplers, params = [], []
    for number, line in enumerate(source.splitlines(), 1):
        if not re.match(r"^\s*uniform\b", line):
            continue
        m = UNIFORM.match(line)
        where = "%s:%d: " % (path, number)
        if not m:
            sys.exit(where + "uniform needs a '// texture N' or '// float|vec2|vec3|vec4' comment")
        gltype, name, count, kind, slot = m.groups()
        if gltype == "sampler2D" and kind == "texture" and slot and not count:
            samplers.append((name, int(slot)))
        elif gltype == "vec4" and kind in COLUMNS and not slot:
            params.append((name, kind, int(count) if count else 0))
        else:
            sys.exit(where + "unsupported uniform declaration")
    return samplers, params


def parameter(cls, typ, name, rows, cols, elements=b"", data=b""):
    """One EffectParameter record (no semantic, no annotations, no members)."""
    return (struct.pack("<BB", cls, typ) + string(name) + string("") +
            struct.pack("<iBB", 0, rows, cols) + elements + struct.pack("<i", 0) + data)


def value_parameter(name, kind, count):
    cols = COLUMNS[kind]
    cls = CLASS_SCALAR if cols == 1 else CLASS_VECTOR
    zeros = b"\0" * (4 * cols)
    if count == 0:
        return parameter(cls, TYPE_SINGLE, name, 1, cols, struct.pack("<i", 0), zeros)
    element = parameter(cls, TYPE_SINGLE, "", 1, cols, struct.pack("<i", 0), zeros)
    return parameter(cls, TYPE_SINGLE, name, 1, cols, struct.pack("<i", count) + element * count)


def effect_body(source, samplers, params):
    # Effect parameters: the values first, then one texture per sampler.
    records = [value_parameter(*p) for p in params]
    records += [parameter(CLASS_OBJECT, TYPE_TEXTURE2D, name, 0, 0, struct.pack("<i", 0))
                for name, _ in samplers]

    # One constant buffer per value parameter, named like its GLSL uniform.
    out = struct.pack("<i", len(params))
    for index, (name, kind, count) in enumerate(params):
        out += string(name) + struct.pack("<hi", 16 * max(count, 1), 1) + struct.pack("<iH", index, 0)

    # One pixel shader: the GLSL text, its samplers, its constant buffers, no attributes.
    code = source.encode("ascii")
    out += struct.pack("<i?i", 1, False, len(code)) + code
    out += struct.pack("<B", len(samplers))
    for index, (name, slot) in enumerate(samplers):
        # type 2D, texture slot, sampler slot, no sampler state of its own,
        # uniform name, index of the texture parameter.
        out += struct.pack("<BBB?", 0, slot, slot, False) + string(name)
        out += struct.pack("<B", len(params) + index)
    out += struct.pack("<B", len(params)) + bytes(range(len(params)))
    out += struct.pack("<B", 0)

    out += struct.pack("<i", len(records)) + b"".join(records)

    # One technique with one pass: SpriteBatch's vertex shader (-1), pixel shader 0,
    # and no blend, depth-stencil or rasterizer state of its own.
    out += struct.pack("<i", 1) + string("Technique1") + struct.pack("<ii", 0, 1)
    out += string("Pass1") + struct.pack("<iii???", 0, -1, 0, False, False, False)
    return out


def pack(path):
    with open(path, "rb") as f:
        raw = f.read()
    try:
        source = raw.decode("ascii")
    except UnicodeDecodeError:
        sys.exit(path + ": GLSL must be plain ASCII")
    samplers, params = parse(path, source)
    body = effect_body(source, samplers, params)

    signature = b"MGFX"
    key = zlib.crc32(body)
    mgfx = (signature + struct.pack("<BBI", MGFX_VERSION, PROFILE_OPENGL, key) +
            body + signature)

    # XNB: "XNB", platform 'd' (DesktopGL), format 5, no flags, file size;
    # one type reader, no shared resources, then the object (reader 1).
    content = (varint(1) + string(READER) + struct.pack("<i", 0) + varint(0) +
               varint(1) + struct.pack("<i", len(mgfx)) + mgfx)
    xnb = b"XNBd" + struct.pack("<BBi", 5, 0, 10 + len(content)) + content

    target = os.path.splitext(path)[0] + ".xnb"
    with open(target, "wb") as f:
        f.write(xnb)
    print("%s -> %s (%d bytes)" % (os.path.relpath(path), os.path.relpath(target), len(xnb)))


def main(args):
    if not args:
        root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "..")
        args = sorted(glob.glob(os.path.join(os.path.normpath(root), "src", "Content", "Shaders", "*.glsl")))
        if not args:
            sys.exit("no src/Content/Shaders/*.glsl found")
    for path in args:
        pack(path)


if __name__ == "__main__":
    main(sys.argv[1:])
