using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace DxPlay.Tests
{
    /// <summary>
    /// Closes the control's message boxes while a test runs and keeps their texts, so that a
    /// test can read what the user would have been told.
    /// </summary>
    public sealed class MessageBoxes : IDisposable
    {
        private readonly Timer m_timer = new Timer { Interval = 50 };
        public readonly List<string> Texts = new List<string>();

        public MessageBoxes()
        {
            m_timer.Tick += delegate
            {
                foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        // Mono's message box draws its text from a private field.
                        foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                        {
                            if (field.FieldType == typeof(string))
                            {
                                Texts.Add((string)field.GetValue(form));
                            }
                        }
                        Texts.Add(form.Text);
                        form.Close();
                    }
                }
            };
            m_timer.Start();
        }

        public string All
        {
            get { return string.Join("\n", Texts); }
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }

    internal static class FormCollectionExtensions
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
            {
                yield return form;
            }
        }
    }
}
