/*
 * Writes a recorded AudioClip as a 16-bit PCM WAV file, making its folder. A missing clip (no
 * microphone) writes nothing.
 */
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Save copies the clip's interleaved float samples, creates the target folder, then writes a
/// 44-byte RIFF/WAVE header followed by the samples as little-endian 16-bit integers.
/// </summary>
public static class AudioRecorder
{
    public static void Save(string path, AudioClip clip)
    {
        if (clip == null)
            return;
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
        {
            int dataSize = samples.Length * 2;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: the 36 remaining header bytes plus
            // the data. For example, 1000 samples give 36 + 2000 = 2036.
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)clip.channels);
            writer.Write(clip.frequency);
            // Byte rate and block align both assume 2 bytes per sample per channel, matching the
            // 16 bits per sample written below.
            writer.Write(clip.frequency * clip.channels * 2);
            writer.Write((short)(clip.channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            // Each float is clamped to [-1, 1] and scaled by 32767; the cast truncates, so 0.5
            // becomes 16383.
            foreach (float sample in samples)
                writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
        }
    }
}
