// Stand-in for the FastReport report engine, which no registry here serves. It is a plain
// renderer: Load reads a .frx template (pages, their bands in order, the TextObjects in them, placed
// by Left and Top within a band of the given Height, in hundredths of an inch), Prepare repeats a
// DataBand once per row of its enabled data source with [source.Member] replaced by the row's
// values, and Print prints the prepared texts on PrintSettings.Printer, else the default printer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace FastReport
{
    public class Base
    {
        public string Name { get; set; }
        public List<Base> ChildObjects { get; } = new List<Base>();

        /// <summary>
        /// The object of that name among the children, at any depth; null when there is none.
        /// </summary>
        public Base FindObject(string name)
        {
            foreach (var child in ChildObjects)
            {
                var found = child.Name == name ? child : child.FindObject(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class ReportPage : Base
    {
    }

    public class BandBase : Base
    {
        public float Height { get; set; }
    }

    public class DataBand : BandBase
    {
        public DataSourceBase DataSource { get; set; }
    }

    public class TextObject : Base
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public string Text { get; set; }
    }

    public class DataSourceBase
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public IEnumerable Rows { get; set; }
    }

    public class PrintSettings
    {
        public bool ShowDialog { get; set; } = true;
        public string Printer { get; set; }
    }

    public class Report : Base
    {
        private readonly Dictionary<string, DataSourceBase> _dataSources = new Dictionary<string, DataSourceBase>();
        private readonly List<(float X, float Y, string Text)> _prepared = new List<(float X, float Y, string Text)>();

        public List<ReportPage> Pages { get; } = new List<ReportPage>();
        public PrintSettings PrintSettings { get; } = new PrintSettings();

        public void Load(string fileName)
        {
            foreach (var page in XDocument.Load(fileName).Root.Elements("ReportPage"))
            {
                var reportPage = new ReportPage { Name = (string)page.Attribute("Name") };
                foreach (var band in page.Elements())
                {
                    var bandBase = band.Name.LocalName == "DataBand" ? new DataBand() : new BandBase();
                    bandBase.Name = (string)band.Attribute("Name");
                    bandBase.Height = (float?)band.Attribute("Height") ?? 0;
                    foreach (var text in band.Elements("TextObject"))
                    {
                        bandBase.ChildObjects.Add(new TextObject
                        {
                            Name = (string)text.Attribute("Name"),
                            Left = (float?)text.Attribute("Left") ?? 0,
                            Top = (float?)text.Attribute("Top") ?? 0,
                            Text = (string)text.Attribute("Text")
                        });
                    }
                    reportPage.ChildObjects.Add(bandBase);
                }
                Pages.Add(reportPage);
                ChildObjects.Add(reportPage);
            }
        }

        public void RegisterData(IEnumerable data, string name)
        {
            _dataSources[name] = new DataSourceBase { Name = name, Rows = data };
        }

        /// <summary>
        /// The data source registered under that name; null when there is none.
        /// </summary>
        public DataSourceBase GetDataSource(string name)
        {
            DataSourceBase dataSource;
            return _dataSources.TryGetValue(name, out dataSource) ? dataSource : null;
        }

        public void Prepare()
        {
            _prepared.Clear();
            float top = 0;
            foreach (var page in Pages)
            {
                foreach (BandBase band in page.ChildObjects)
                {
                    var source = (band as DataBand)?.DataSource;
                    IEnumerable rows = !(band is DataBand) ? new object[] { null }
                        : source != null && source.Enabled && source.Rows != null ? source.Rows : new object[0];
                    foreach (var row in rows)
                    {
                        foreach (TextObject text in band.ChildObjects)
                        {
                            _prepared.Add((text.Left, top + text.Top, Fill(text.Text, source, row)));
                        }
                        top += band.Height;
                    }
                }
            }
        }

        private static string Fill(string text, DataSourceBase source, object row)
        {
            return Regex.Replace(text ?? "", @"\[(\w+)\.(\w+)\]", m =>
            {
                if (row == null || m.Groups[1].Value != source.Name)
                {
                    return m.Value;
                }
                var type = row.GetType();
                var property = type.GetProperty(m.Groups[2].Value);
                var value = property != null ? property.GetValue(row) : type.GetField(m.Groups[2].Value)?.GetValue(row);
                return Convert.ToString(value);
            });
        }

        /// <summary>
        /// Prints the prepared report on PrintSettings.Printer, else the default printer, as many
        /// pages as its height takes.
        /// </summary>
        public void Print()
        {
            using (var document = new PrintDocument())
            using (var font = new Font(FontFamily.GenericSansSerif, 9))
            {
                if (!string.IsNullOrEmpty(PrintSettings.Printer))
                {
                    document.PrinterSettings.PrinterName = PrintSettings.Printer;
                }
                float pageTop = 0;
                // Mono's print graphics draw in points where .NET's draw in hundredths of an inch.
                var scale = Type.GetType("Mono.Runtime") != null ? 0.72f : 1f;
                document.PrintPage += (sender, e) =>
                {
                    var bounds = e.MarginBounds;
                    foreach (var text in _prepared)
                    {
                        if (text.Y >= pageTop && text.Y < pageTop + bounds.Height)
                        {
                            e.Graphics.DrawString(text.Text, font, Brushes.Black, (bounds.Left + text.X) * scale, (bounds.Top + text.Y - pageTop) * scale);
                        }
                    }
                    pageTop += bounds.Height;
                    e.HasMorePages = _prepared.Exists(text => text.Y >= pageTop);
                };
                document.Print();
            }
        }
    }
}
