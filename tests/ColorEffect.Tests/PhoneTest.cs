using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ColorEffect.Tests
{
    // Starts the app as the phone's shell does (stubs/PhoneHost) and types the user's commands and answers.
    public abstract class PhoneTest
    {
        /// <summary>
        /// Collects everything the app writes since the test began.
        /// </summary>
        protected readonly StringWriter Output = new StringWriter();
        protected readonly PhoneApplicationFrame Frame;

        protected PhoneTest()
        {
            // As the phone's shell: a new app process, no synchronization context on its thread, and threads
            // enough for the splash workers of the pages that earlier tests left.
            Console.SetOut(Output);
            SynchronizationContext.SetSynchronizationContext(null);
            ThreadPool.SetMinThreads(64, 64);
            // Statics outlive a test, so they are set back before the app starts.
            App.IsEffectApplied = false;
            Effects.MODE = "COLOR";
            Frame = PhoneHost.Program.Start();
        }

        protected string Phone(params string[] lines)
        {
            Console.SetIn(new StringReader(string.Join("\n", lines)));
            string command;
            while ((command = Console.ReadLine()) != null)
                PhoneHost.Program.Run(Frame, command);
            // Holds every call's output, not only this one's.
            return Output.ToString();
        }

        protected T Element<T>(string name)
        {
            return (T)((FrameworkElement)Frame.Content).FindName(name);
        }

        // A JPEG file of one colour (0xRRGGBB).
        protected static string Jpeg(int width, int height, int rgb)
        {
            WriteableBitmap bitmap = new WriteableBitmap(width, height);
            for (int i = 0; i < bitmap.Pixels.Length; i++)
                bitmap.Pixels[i] = unchecked((int)0xFF000000) | rgb;
            string path = Path.GetTempFileName();
            using (FileStream file = File.Create(path))
            {
                // Quality 100 keeps JPEG's drift within AssertColor's margin.
                bitmap.SaveJpeg(file, width, height, 0, 100);
            }
            return path;
        }

        // Asserts that the pixel is 0xRRGGBB, give or take what JPEG changes.
        protected static void AssertColor(int rgb, int pixel)
        {
            // Checks only blue, green and red, each within 3; alpha is ignored.
            for (int shift = 0; shift < 24; shift += 8)
                Assert.InRange((pixel >> shift) & 0xFF, ((rgb >> shift) & 0xFF) - 3, ((rgb >> shift) & 0xFF) + 3);
        }
    }
}
