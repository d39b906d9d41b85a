/*
 * Drives the activation wizard in-process, with a timer that answers each form as it appears. A
 * key refused by a local activation-service stub must leave no ticket, and choosing to activate
 * later must end after the first form. RunWizard records one line per answered form. The
 * refused-key case points the default web proxy at the stub's port for the run and restores the
 * proxy afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using BelbeNix.Controls.Activation;
using Stubs.ActivationService;
using Xunit;

namespace Tests.BelbeNixActivation
{
    // The wizard runs as its caller (the main window's CheckActivation) starts it, with no valid
    // ticket; a WinForms timer plays the user: Next, a product key, Finish.
    public class ActivatorTests
    {
        const string Key = "ABCDE-FGHIJ-KLMNO-PQRST";

        /// <summary>
        /// Returns the answered forms in the order they appeared; the ActivationForm entry always
        /// comes first.
        /// </summary>
        static List<string> RunWizard(bool activateNow, out bool result, out string ticket, out string productId)
        {
            List<string> seen = new List<string>();
            HashSet<Form> answered = new HashSet<Form>();
            // A Windows Forms timer ticks through this thread's message loop, which the wizard's
            // forms keep pumping during Activate, so the handler can touch the controls directly.
            Timer user = new Timer { Interval = 100 };
            user.Tick += delegate
            {
                // OpenForms is copied first because a click can open or close forms during the
                // loop.
                foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    // Each tick, every 100 ms, sees a form again until it closes; answered keeps
                    // each form to one answer.
                    if (!form.Visible || answered.Contains(form)) continue;
                    Button next = (Button)form.AcceptButton;
                    if (form is ActivationForm)
                    {
                        seen.Add("ActivationForm");
                        ((Button)(activateNow ? form.AcceptButton : form.CancelButton)).PerformClick();
                    }
                    else if (form is ProductKeyForm)
                    {
                        seen.Add("ProductKeyForm, Activate enabled before a key: " + next.Enabled);
                        form.Controls.Find("keyBox1", true)[0].Text = Key;
                        next.PerformClick();
                    }
                    else if (form is FinalForm)
                    {
                        Button finish = (Button)form.Controls.Find("finishButton", true)[0];
                        // While Finish is disabled the form is not added to answered, so a later
                        // tick looks again.
                        if (!finish.Enabled) continue;
                        seen.Add("FinalForm: " + form.Controls.Find("label1", true)[0].Text);
                        finish.PerformClick();
                    }
                    answered.Add(form);
                }
            };
            user.Start();
            // Both refs start empty, as for a program with no valid ticket.
            ticket = "";
            productId = "";
            try
            {
                result = BelbeNix.Controls.Activation.Activator.Activate("BullCharts", "", 30, ref ticket, ref productId, null);
            }
            finally
            {
                user.Dispose();
            }
            return seen;
        }

        [Fact]
        public void AKeyTheServiceRefusesLeavesTheProgramNotActivated()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped so the
            // stub can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ActivationService service = new ActivationService(port);
            service.Start();
            IWebProxy saved = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            try
            {
                bool result;
                string ticket, productId;
                List<string> seen = RunWizard(true, out result, out ticket, out productId);

                // Three entries are expected: ActivationForm, ProductKeyForm and FinalForm.
                Assert.Equal(3, seen.Count);
                Assert.Equal("ProductKeyForm, Activate enabled before a key: False", seen[1]);
                Assert.StartsWith("FinalForm: The product key " + Key + " is not valid.", seen[2]);
                // The stub received exactly one key, the one typed into the form.
                Assert.Equal(new[] { Key }, service.Keys);
                Assert.False(result);
                Assert.Equal("", ticket);
                Assert.Equal("", productId);
                // Empty ticket and product id are also checked as not activated.
                Assert.False(BelbeNix.Controls.Activation.Activator.Activated(ticket, productId));
            }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
                service.Stop();
            }
        }

        [Fact]
        public void ActivateLaterLeavesItNotActivated()
        {
            bool result;
            string ticket, productId;
            Assert.Equal(new[] { "ActivationForm" }, RunWizard(false, out result, out ticket, out productId));
            Assert.False(result);
        }
    }
}
