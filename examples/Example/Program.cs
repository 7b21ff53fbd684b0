/*
 * Signs in to the server named on the command line and takes the first model, that model's first
 * dimension and that dimension's first hierarchy. It then shows the hierarchy's element tree
 * beside the model's variables in a split window and echoes both to the console. Each server call
 * is blocked on with GetAwaiter().GetResult() before the next one starts. The form runs only after
 * all of the data has been loaded.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DrateNo.Utility;
using DrateNo.v1.Requests.Models;
using DrateNo.v1.Responses.DimensionRoutes;
using ZalmeTro;
using ZalmeTro.Treeview;

namespace Example
{
    /// <summary>
    /// Plays the Windows Forms program that uses both libraries: signs in, then shows the first
    /// model's first hierarchy as a tree and its variables as rows.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // The server URL, user name and password are all required. With fewer arguments the
            // program prints the usage line and exits.
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: Example.exe <server URL> <user name> <password>");
                return;
            }

            var api = new DrateNo.DrateNo("1.0") { InstanceUrl = args[0] };
            var login = api.Server.LoginAsync(args[1], args[2]).GetAwaiter().GetResult();
            if (!login.Success)
            {
                Console.WriteLine("Sign-in failed: " + login.Error);
                return;
            }
            Console.WriteLine("Signed in as " + login.Name);

            // First throws InvalidOperationException when the server returns no models. The
            // dimension and hierarchy lookups below behave the same way.
            var model = api.GetModels().GetAwaiter().GetResult().First();
            var dimension = api.GetDimensions(model.Id).GetAwaiter().GetResult().First();
            var hierarchy = api.GetHierarchies(model.Id, dimension.Id).GetAwaiter().GetResult().First();
            var root = api.GetElementsTree(model.Id, dimension.Id, hierarchy.Id).GetAwaiter().GetResult();
            var variables = api.Model.VariableListAsync(model.Id).GetAwaiter().GetResult().Variables;
            Console.WriteLine("Model " + model.Name + ", dimension " + dimension.Name + ", hierarchy " + hierarchy.Name + ":");

            var tree = new ElrobexTreeview { Dock = DockStyle.Fill };
            // The root element itself is not shown; its children become the top-level nodes.
            foreach (var child in root.Children)
            {
                tree.Add(ToNode(child, 1));
            }
            tree.SetExpand(true);

            var list = new SortableListing { Dock = DockStyle.Fill };
            Console.WriteLine("Variables:");
            foreach (var variable in variables)
            {
                list.ItemAdd(variable.Key, variable.Key + " = " + variable.Value, Color.Honeydew, false, new Image[0], variable);
                Console.WriteLine("  " + variable.Key + " = " + variable.Value);
            }

            var form = new Form { Text = model.Name + " - " + dimension.Name, Size = new Size(640, 400) };
            var split = new SplitContainer { Dock = DockStyle.Fill };
            form.Controls.Add(split);
            split.SplitterDistance = 280;
            split.Panel1.Controls.Add(tree);
            split.Panel2.Controls.Add(list);
            Application.Run(form);
        }

        /// <summary>
        /// Converts an element and all of its descendants recursively. The depth indents the
        /// console echo by two spaces per level: depth 1 gives two spaces and depth 3 gives six.
        /// </summary>
        private static ElrobexTreeview.ElrobexTreeNode ToNode(TreeNode<Element> element, int depth)
        {
            Console.WriteLine(new string(' ', depth * 2) + element.Value.Name);
            var node = new ElrobexTreeview.ElrobexTreeNode { Text = element.Value.Name, Value = element.Value };
            foreach (var child in element.Children)
            {
                node.Add(ToNode(child, depth + 1));
            }
            return node;
        }
    }
}
