#!/usr/bin/env python3
"""Writes the game's XACT audio files into <outdir> (created if missing):
XACTProject.xgs, Wave Bank.xwb, Streaming Wave Bank.xwb and Sound Bank.xsb,
the files Audio/MusicHandler.cs opens.

Nothing on Linux builds XACT projects (and the original sounds are missing art), so
the files are written by hand in the binary layouts MonoGame 3.8.3's XACT readers
(AudioEngine, WaveBank, SoundBank, XactSound, XactClip) take. Every wave is silent
16-bit mono 22050 Hz PCM. All numbers are little-endian.
  .xgs v42: header, 3 categories (Global, Default, Music), XACT's standard variables.
  .xwb v46: header with 5 segments: bank data, 24-byte entry metadata, (no seek
            tables, no names), wave data.
  .xsb v43: header, wave bank name, one "simple cue" (flags, sound offset) per cue,
            sounds, cue names. Effects are simple sounds (one wave); music cues are
            complex sounds with one clip holding one PlayWave event whose loop count
            is 255 (infinite), the only way MonoGame loops a cue.
MonoGame DesktopGL cannot play from a streaming wave bank (WaveBank.Default.cs
throws NotImplementedException on the first Play), so the cues take the music from
the in-memory "Wave Bank" too. "Streaming Wave Bank.xwb" is still written, holding
the music waves, since MusicHandler opens it; no cue refers to it.

Usage: python3 XACT.py <outdir>
"""
import os, struct, sys

RATE, VOL0DB, NONE = 22050, 0xB4, 0xFFFFFFFF  # 0xB4 is XACT's byte for 0 dB
SFX = ["avatarcorrect", "cymbal", "drumroll", "galratecbuzzer", "newturn", "spacemover",
       "textboxbeep", "warp"] + ["moveforward-%d" % i for i in range(1, 13)] \
      + ["moveback-%d" % i for i in range(1, 9)]
MUSIC = ["music-titlescreen", "music-join", "Tabuk", "Victorious"]
SECONDS = dict({n: 0.25 for n in SFX}, drumroll=1.5, **{n: 1.0 for n in MUSIC})


def silence(name):
    return bytes(2 * int(RATE * SECONDS[name]))


def xgs():
    cats = [("Global", 2), ("Default", 2), ("Music", 3)]  # visibility: 1 music, 2 public
    big = 3.4028234663852886e38
    # flags: 1 public, 2 read-only, 4 cue instance (else global), 8 reserved
    var = [("SpeedOfSound", 9, 343.5, 0, 1000000), ("ReleaseTime", 14, 0, 0, 15000),
           ("AttackTime", 14, 0, 0, 15000), ("NumCueInstances", 14, 0, 0, 1024),
           ("Distance", 13, 0, 0, big), ("DopplerPitchScalar", 13, 1, 0, 4),
           ("OrientationAngle", 13, 0, -180, 180)]
    cat_off = 77
    var_off = cat_off + 10 * len(cats)
    cat_names = b"".join(n.encode() + b"\0" for n, _ in cats)
    var_names = b"".join(v[0].encode() + b"\0" for v in var)
    cn_off = var_off + 13 * len(var)
    vn_off = cn_off + len(cat_names)
    out = struct.pack("<4sHHHIIB7H11I", b"XGSF", 0, 42, 0, 0, 0, 1, len(cats), len(var),
                      0, 0, 0, 0, 0, cat_off, var_off, NONE, NONE, NONE, NONE,
                      cn_off, vn_off, NONE, NONE, NONE)
    # category: max instances (255 = no limit), fade in/out ms, flags, ?, volume, visibility
    out += b"".join(struct.pack("<BHHBHBB", 255, 0, 0, 0, 0, VOL0DB, vis) for _, vis in cats)
    out += b"".join(struct.pack("<B3f", *v[1:]) for v in var)
    return out + cat_names + var_names


def xwb(bank_name, names, streaming):
    align = 2048 if streaming else 4
    fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31  # PCM, mono, rate, block align 2, 16-bit
    meta, data = b"", b""
    for n in names:
        data += bytes(-len(data) % align)
        w = silence(n)  # entry: flags|duration<<4, format, offset, length, loop start, loop length
        meta += struct.pack("<6I", len(w) // 2 << 4, fmt, len(data), len(w), 0, 0)
        data += w
    # bank data: flags (1 = streaming), count, name, entry size, name size, alignment,
    # compact format, build time
    bank = struct.pack("<2I64s4I8x", int(streaming), len(names), bank_name.encode(),
                       24, 0, align, 0)
    meta_off = 52 + len(bank)
    data_off = meta_off + len(meta) + (-(meta_off + len(meta)) % align)
    head = struct.pack("<4s2I10I", b"WBND", 46, 44, 52, len(bank), meta_off, len(meta),
                       0, 0, 0, 0, data_off, len(data))
    return (head + bank + meta).ljust(data_off, b"\0") + data


def xsb(cues):  # cues: (name, track in "Wave Bank", looped)
    names = b"".join(n.encode() + b"\0" for n, _, _ in cues)
    wb_off = 138
    cue_off = wb_off + 64
    snd_off = cue_off + 5 * len(cues)
    table, sounds = b"", b""
    for _, track, looped in cues:
        at = snd_off + len(sounds)
        table += struct.pack("<BI", 0, at)
        # sound: flags (1 = complex), category, volume, pitch, priority, ?
        if not looped:  # simple sound: track, wave bank
            sounds += struct.pack("<BHBhBHHB", 0, 1, VOL0DB, 0, 0, 0, track, 0)
        else:  # 1 clip: volume, event table offset, filter; then 1 event
            sounds += struct.pack("<BHBhBHB", 1, 2, VOL0DB, 0, 0, 0, 1)
            sounds += struct.pack("<BIHH", VOL0DB, at + 19, 0, 0)
            # PlayWave event: info (id 1, time 0), random offset, ?, flags, track,
            # wave bank, loop count (255 = forever), pan angle, pan arc
            sounds += struct.pack("<BIHBBHBBHH", 1, 1, 0, 0, 0, track, 0, 255, 0, 0)
    names_off = snd_off + len(sounds)
    head = struct.pack("<4sHHHIIB4HBHHH10I64s", b"SDBK", 0, 43, 0, 0, 0, 1,
                       len(cues), 0, 0, len(cues), 1, len(cues), len(names), 0,
                       cue_off, NONE, names_off, NONE, NONE, NONE, wb_off, NONE, NONE,
                       snd_off, b"Sound Bank")
    return head + struct.pack("64s", b"Wave Bank") + table + sounds + names


def main(outdir):
    os.makedirs(outdir, exist_ok=True)
    cues = [(n, i, False) for i, n in enumerate(SFX)] \
         + [(n, len(SFX) + i, True) for i, n in enumerate(MUSIC)]
    files = {"XACTProject.xgs": xgs(),
             "Wave Bank.xwb": xwb("Wave Bank", SFX + MUSIC, False),
             "Streaming Wave Bank.xwb": xwb("Streaming Wave Bank", MUSIC, True),
             "Sound Bank.xsb": xsb(cues)}
    for name, data in files.items():
        with open(os.path.join(outdir, name), "wb") as f:
            f.write(data)


if __name__ == "__main__":
    main(sys.argv[1])
