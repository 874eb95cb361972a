/*
 * Runs one of three scenarios chosen by the first argument and prints what it produces. "blur"
 * builds a CameraBlur from the given settings, sends it one frame's messages by reflection, then
 * prints the kernel properties on its material and each recorded render call. "tags" collects
 * #name=value pairs and prints the three results of resolving the text with HashtagParser.
 * "refint" prints the value the caller reads after Increment. A wrong argument count, or a number
 * that fails to parse or overflows, prints the usage line and returns 2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Game.UI;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Plays the engine's part for each script of src/, on the UnityEngine stand-in.
/// </summary>
public static class Program
{
    private const string Usage = "usage: blur BLURRYNESS KERNELSIZE DOWNSAMPLE WIDTH HEIGHT | tags TEXT [#name=value ...] | refint N";

    public static int Main(string[] args)
    {
        // Parsing and printing use invariant rules, so "0.5" parses and kernel floats print with a
        // dot on any machine locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            // With no arguments the switch gets "", which matches no case and falls through to the
            // usage line.
            switch (args.Length == 0 ? "" : args[0])
            {
                // The when clauses check the argument count, so "blur 5 35" matches no case
                // instead of failing on a missing index.
                case "blur" when args.Length == 6:
                    Blur(float.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5]));
                    return 0;
                case "tags" when args.Length >= 2:
                    Tags(args[1], args.Skip(2));
                    return 0;
                case "refint" when args.Length == 2:
                    var shared = new RefInt(int.Parse(args[1]));
                    Increment(shared);
                    Console.WriteLine("after Increment(RefInt(" + args[1] + ")) the caller sees " + shared.i);
                    return 0;
            }
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
        }
        // Reached when no case matched or a parse threw FormatException or OverflowException; any
        // other exception still propagates out of Main.
        Console.Error.WriteLine(Usage);
        return 2;
    }

    private static void Blur(float blurryness, int kernelSize, int downsampleFactor, int width, int height)
    {
        // The engine adds the component with its inspector values, then runs a frame by sending
        // the messages LateUpdate and OnRenderImage, which are private, by name.
        var blur = new CameraBlur { blurryness = blurryness, kernelSize = kernelSize, downsampleFactor = downsampleFactor, cameraBlurMaterial = new Material() };
        var source = new RenderTexture(width, height);
        var destination = new RenderTexture(width, height);
        Send(blur, "LateUpdate");
        // LateUpdate goes first so the material already holds the kernel when the render pass
        // runs.
        Send(blur, "OnRenderImage", source, destination);

        Material material = blur.cameraBlurMaterial;
        float[] kernel = material.GetFloatArray("_GaussianKernel");
        // GetFloatArray returns null when no kernel was ever set on the material.
        if (kernel == null)
        {
            Console.WriteLine("the material received no kernel");
        }
        else
        {
            Console.WriteLine("_GaussianKernel: " + string.Join(" ", kernel));
            // SetInt stores the value as a float, so GetInt reads it back truncated.
            Console.WriteLine("_GaussianKernelLength: " + material.GetInt("_GaussianKernelLength"));
            Console.WriteLine("_GaussianSum: " + material.GetFloat("_GaussianSum"));
        }
        // Nothing clears Graphics.Calls here, so this lists every call recorded since the process
        // started; with one scenario per run, that is this frame's calls.
        foreach (RenderCall call in Graphics.Calls)
        {
            Console.WriteLine(call);
        }
    }

    private static void Send(object target, string message, params object[] args)
    {
        // If no non-public instance method has this name, GetMethod returns null and Invoke throws
        // NullReferenceException, which Main does not catch.
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    private static void Tags(string text, IEnumerable<string> pairs)
    {
        var values = new Dictionary<string, string>();
        foreach (string pair in pairs)
        {
            // Only the first '=' splits the pair, so "#a=b=c" gives the name "#a" and the value
            // "b=c".
            int split = pair.IndexOf('=');
            // The name keeps its leading '#', as the parser's value keys do. A pair without '#' or
            // '=' throws FormatException, so Main prints the usage line.
            if (!pair.StartsWith("#") || split < 0)
            {
                throw new FormatException();
            }
            // A repeated name overwrites the earlier value, so the last pair wins.
            values[pair.Substring(0, split)] = pair.Substring(split + 1);
        }
        HashtagParser.ResolvedString resolved = HashtagParser.Parse(text).Resolve(values);
        Console.WriteLine("Linked: " + resolved.Linked);
        Console.WriteLine("Unlinked: " + resolved.Unlinked);
        Console.WriteLine("Unresolved: " + resolved.Unresolved);
    }

    private static void Increment(RefInt value)
    {
        value.i += 1;
    }
}
