#!/usr/bin/env python3
"""Placeholder XACT banks for the game's cues.

Writes src/Content/Audio/Lumberjack.xgs (global settings), "Wave Bank.xwb" and
"Sound Bank.xsb" in the XACT 3 binary layout (content version 46) that
MonoGame's runtime AudioEngine / WaveBank / SoundBank readers accept.

- Categories: Global (root), Default (effects) and Music (themes).
- Cue-instance variable "Volume" (0..1, default 1) drives a volume RPC curve
  attached to every sound, so Cue.SetVariable("Volume", v) scales the gain by v.
- Every cue is a simple cue with one simple sound playing its own silent
  16-bit mono PCM wave (themes 2 s, effects 0.25 s).

Run from anywhere:  python3 tools/audio-banks/make_banks.py
The output is deterministic (no timestamps), so the committed files must match.
"""
import math
import os
import struct

OUT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "..", "src", "Content", "Audio")

VERSION = 46            # XACT 3 content version (as written by XNA Game Studio 4.0)
TOOL_VERSION = 45
PLATFORM_WINDOWS = 1
ZERO_DB = 180           # XACT volume byte for 0 dB
NONE = 0xFFFFFFFF       # offset of a table that is absent

RATE = 22050
BANK_NAME = "Wave Bank"

# (name, parent index, visibility flags: 1 = background music, 2 = public)
CATEGORIES = [("Global", 0xFFFF, 0), ("Default", 0, 2), ("Music", 0, 3)]
DEFAULT, MUSIC = 1, 2

# (cue name, category index, seconds of silence); the cue's wave has the same index.
CUES = [(n, MUSIC, 2.0) for n in ("Menu Theme", "Level Theme", "Level Clear Theme", "Boss Theme")] + [
    (n, DEFAULT, 0.25) for n in ("hit_wood", "hit_flesh", "raccoon", "whoosh", "footstep_dirt",
                                 "axeGet", "chainStart", "chainsawIdle", "chainAttack01", "chainAttack02")]

# Variable flags: 1 = public, 4 = cue instance (not global).
VARIABLES = [("Volume", 1 | 4, 1.0, 0.0, 1.0)]   # name, flags, initial, min, max

# RPC curve "Volume" -> volume in 1/100 dB: gain = v, i.e. 2000*log10(v), floor -96 dB.
VOLUME_POINTS = [(i / 20, 2000 * math.log10(i / 20) if i else -9600.0) for i in range(21)]


def cstrings(names):
    return b"".join(n.encode("ascii") + b"\0" for n in names)


def fixed(name, size=64):
    return name.encode("ascii").ljust(size, b"\0")


def make_xgs():
    """Global settings: categories, variables and the one RPC curve. Returns (bytes, curve offset)."""
    header_size = 77
    cats = b"".join(struct.pack("<BHHBHBB", 255, 0, 0, 0, parent, ZERO_DB, vis)  # 255 = no instance limit
                    for _, parent, vis in CATEGORIES)
    variables = b"".join(struct.pack("<Bfff", flags, init, lo, hi) for _, flags, init, lo, hi in VARIABLES)
    curve = struct.pack("<HBH", 0, len(VOLUME_POINTS), 0)  # variable 0, points, parameter 0 = volume
    curve += b"".join(struct.pack("<ffB", x, y, 0) for x, y in VOLUME_POINTS)  # point type 0 = linear
    cat_names = cstrings(n for n, _, _ in CATEGORIES)
    var_names = cstrings(v[0] for v in VARIABLES)

    cats_at = header_size
    vars_at = cats_at + len(cats)
    curve_at = vars_at + len(variables)
    cat_names_at = curve_at + len(curve)
    var_names_at = cat_names_at + len(cat_names)
    header = struct.pack("<4sHHHQB", b"XGSF", TOOL_VERSION, VERSION, 0, 0, PLATFORM_WINDOWS)
    header += struct.pack("<7H", len(CATEGORIES), len(VARIABLES), 0, 0, 1, 0, 0)  # 1 RPC, no DSP
    header += struct.pack("<11I", cats_at, vars_at, NONE, NONE, NONE, NONE,
                          cat_names_at, var_names_at, curve_at, NONE, NONE)
    assert len(header) == header_size
    return header + cats + variables + curve + cat_names + var_names, curve_at


def make_xwb():
    """In-memory wave bank, one silent PCM wave per cue."""
    waves = [bytes(2 * int(RATE * seconds)) for _, _, seconds in CUES]
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)  # PCM, mono, rate, block align 2, 16-bit
    entries, offset = b"", 0
    for wave in waves:
        entries += struct.pack("<6I", (len(wave) // 2) << 4, fmt, offset, len(wave), 0, 0)
        offset += len(wave)
    bank = struct.pack("<II64sIIIIQ", 0, len(waves), fixed(BANK_NAME), 24, 0, 4, 0, 0)

    bank_at = 12 + 5 * 8
    entries_at = bank_at + len(bank)
    data_at = entries_at + len(entries)
    segments = [(bank_at, len(bank)), (entries_at, len(entries)),
                (data_at, 0), (data_at, 0), (data_at, offset)]  # seek tables and names: empty
    header = struct.pack("<4sII", b"WBND", VERSION, 44)
    header += b"".join(struct.pack("<II", o, n) for o, n in segments)
    return header + bank + entries + b"".join(waves)


def make_xsb(curve_at):
    """Sound bank: one simple cue and one simple sound (with the Volume RPC) per entry of CUES."""
    header_size = 138
    names = cstrings(n for n, _, _ in CUES)
    wave_banks = fixed(BANK_NAME)
    sound_size = 12 + 7
    cues_at = header_size
    banks_at = cues_at + 5 * len(CUES)
    names_at = banks_at + len(wave_banks)
    sounds_at = names_at + len(names)

    cues, sounds = b"", b""
    for track, (_, category, _) in enumerate(CUES):
        cues += struct.pack("<BI", 0, sounds_at + len(sounds))
        # flags 2 = sound-level RPC; category, volume, pitch, priority, entry size; track, wave bank
        sounds += struct.pack("<BHBhBH", 2, category, ZERO_DB, 0, 0, sound_size)
        sounds += struct.pack("<HB", track, 0)
        sounds += struct.pack("<HBI", 7, 1, curve_at)  # RPC block: size, count, curve offset in .xgs

    header = struct.pack("<4sHHHQB", b"SDBK", TOOL_VERSION, VERSION, 0, 0, PLATFORM_WINDOWS)
    header += struct.pack("<HHHHBHHH", len(CUES), 0, 0, len(CUES), 1, len(CUES), len(names), 0)
    header += struct.pack("<10I", cues_at, NONE, names_at, NONE, NONE, NONE, banks_at, NONE, NONE, sounds_at)
    header += fixed("Sound Bank")
    assert len(header) == header_size
    return header + cues + wave_banks + names + sounds


def main():
    xgs, curve_at = make_xgs()
    os.makedirs(OUT, exist_ok=True)
    for name, data in (("Lumberjack.xgs", xgs), ("Wave Bank.xwb", make_xwb()), ("Sound Bank.xsb", make_xsb(curve_at))):
        with open(os.path.join(OUT, name), "wb") as f:
            f.write(data)
        print(f"wrote {os.path.normpath(os.path.join(OUT, name))} ({len(data)} bytes)")


if __name__ == "__main__":
    main()
