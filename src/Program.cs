/*
 * Removes jumps that only skip ahead to their own target from every .asasm file in the working
 * directory's subdirectories, then rewrites each file. Each pass removes one such jump and the
 * lines it skips, then the scan restarts on the new lines until a pass changes nothing.
 */
using System;
using System.Collections;
using System.IO;

namespace Brivalin.swf_code_fixer
{
    class Program
    {
        static void Main(string[] args)
        {
            // Only subdirectories are listed, so .asasm files directly in the working directory
            // are not processed.
            var dirs = Directory.GetDirectories(Environment.CurrentDirectory, "*", SearchOption.AllDirectories);

            for (int y = 0; y < dirs.Length; y++)
            {
                var dir = dirs[y];

                var files = Directory.GetFiles(dir);

                for (int i = 0; i < files.Length; i++)
                {
                    var file = files[i];
                    if (!file.EndsWith(".asasm"))
                        continue;

                    var lines = File.ReadAllLines(file);
                    bool replaced;
                    do
                    {
                        replaced = false;
                        // The list is rebuilt from the current lines on every pass, so RemoveRange
                        // indexes match.
                        var list = new ArrayList();
                        list.AddRange(lines);

                        for (int j = 0; j < lines.Length; j++)
                        {
                            var line = lines[j].Trim();

                            if (!line.StartsWith("jump"))
                                continue;

                            // Example: "jump L5" gives target "L5".
                            string target = line.Replace(" ", "").Replace("jump", "");

                            int start = j, end = -1;
                            // Scans forward to the first line starting with "L". Only a match with
                            // the target counts; any other label leaves this jump in place.
                            for (; j < lines.Length; j++)
                            {
                                line = lines[j].Trim();
                                if (line.StartsWith("L"))
                                {
                                    if (line.StartsWith(target + ":"))
                                        end = j;

                                    break;
                                }
                            }

                            if (end == -1)
                                continue;

                            // With the jump at index 10 and "L5:" at 14, indices 10 to 13 are
                            // removed and the label stays.
                            list.RemoveRange(start, end - start);
                            lines = list.ToArray(typeof(string)) as string[];
                            replaced = true;
                            break;
                        }
                    } while (replaced);

                    File.WriteAllLines(file, lines);
                }
            }
            
            Console.WriteLine("Done!");
            Console.ReadKey();
        }
    }
}
