/*
 * Tests how Utils and PillarContent find localized content and resources under the library's
 * folder. The thread culture is fr-CA and the UI culture fr-FR. Each test adds candidate folders
 * or XML files one at a time and checks that the more specific one then wins. Folder records each
 * top folder it makes, so Dispose can delete them and restore both cultures. Lookups whose result
 * is cached for the process, such as the offer locale, run in a new process state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    /// <summary>
    /// The calling program's content, under its folder (Utils.ExePath), for the French UI
    /// culture on a Canadian machine: the fallbacks then run over fr_FR_CA, fr_CA, fr_FR and fr.
    /// The folders are made where an installer puts them, beside the library, and removed again.
    /// </summary>
    [Collection("Library")]
    public class ContentTests : IDisposable
    {
        /// <summary>
        /// The cultures in force before the test, which Dispose puts back.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// The folder the library was loaded from, where Utils.ExePath points and content is looked
        /// up.
        /// </summary>
        private static readonly string app = Path.GetDirectoryName(typeof(Utils).Assembly.Location);
        private readonly List<string> made = new List<string>();

        public ContentTests()
        {
            UseCulture();
        }

        private static void UseCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-CA");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            foreach (string dir in made)
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        private string Folder(params string[] parts)
        {
            // Only the first part is recorded, since deleting it removes every folder nested under
            // it.
            made.Add(Path.Combine(app, parts[0]));
            string path = Path.Combine(app, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void LocalizedContentFallsBackFromCultureAndCountryToLanguage()
        {
            Assert.Equal(app, Utils.ExePath);
            string pillar = app + "\\Pillar\\";
            // Gives an empty string, not null, when no candidate folder exists.
            Assert.Equal("", Utils.LocalizedContentPath("Pillar"));
            // Each added folder is more specific, so the result moves from fr through fr_FR and
            // fr_CA to fr_FR_CA. The preference runs UI culture plus country, then culture, then
            // UI culture, then language.
            Folder("Pillar", "fr");
            Assert.Equal(pillar + "fr", Utils.LocalizedContentPath("Pillar"));
            Folder("Pillar", "fr_FR");
            Assert.Equal(pillar + "fr_FR", Utils.LocalizedContentPath("Pillar"));
            Folder("Pillar", "fr_CA");
            Assert.Equal(pillar + "fr_CA", Utils.LocalizedContentPath("Pillar"));
            Folder("Pillar", "fr_FR_CA");
            Assert.Equal(pillar + "fr_FR_CA", Utils.LocalizedContentPath("Pillar"));

            Folder("hptcs", "fr_CA");
            // SharedLocalePath uses the hptcs folder with the same fallback and here finds fr_CA.
            Assert.Equal(app + "\\hptcs\\fr_CA", Utils.SharedLocalePath);
        }

        [Fact]
        public void RelativeContentIsLookedUpUnderThePillarName()
        {
            // Mono maps backslashes only in rooted paths, so the pillar is named by its full path
            // here; on Windows the name is relative to the current folder.
            string pillar = app + "\\Relative";
            // Empty when nothing exists. A found folder is joined to the given pillar name with a
            // backslash.
            Assert.Equal("", Utils.RelativeLocalizedContentPath(pillar));
            Folder("Relative", "fr");
            Assert.Equal(pillar + "\\fr", Utils.RelativeLocalizedContentPath(pillar));
            Folder("Relative", "fr_CA");
            Assert.Equal(pillar + "\\fr_CA", Utils.RelativeLocalizedContentPath(pillar));
        }

        private static void ReadOfferLocale()
        {
            UseCulture();
            string first = Utils.EISOfferLocale;
            // fr_CA would beat fr_FR, yet the second read must still give fr_FR, because the offer
            // locale is found once per process.
            Directory.CreateDirectory(Path.Combine(app, "Easy Internet Signup", "Offers", "fr_CA"));
            TestEnvironment.SetResult(first + " " + Utils.EISOfferLocale);
        }

        [Fact]
        public void OfferLocaleIsFoundOnceAndOfferPathEachTime()
        {
            Folder("Easy Internet Signup", "Offers", "fr_FR");
            // A new process state ensures that no locale cached by an earlier test is seen.
            Assert.Equal("fr_FR fr_FR", TestEnvironment.InNewProcessState(ReadOfferLocale));

            string offers = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "Velvito-Calmelix", "HP TCS", "Easy Internet Signup", "Offers");
            string expected = Environment.GetEnvironmentVariable("ProgramData") + "\\Velvito-Calmelix\\HP TCS\\Easy Internet Signup\\Offers\\";
            // EISOfferPath looks again on each read, under ProgramData. Adding fr_FR_CA beside fr
            // changes the result at once.
            Directory.CreateDirectory(Path.Combine(offers, "fr"));
            Assert.Equal(expected + "fr", Utils.EISOfferPath);
            Directory.CreateDirectory(Path.Combine(offers, "fr_FR_CA"));
            Assert.Equal(expected + "fr_FR_CA", Utils.EISOfferPath);
        }

        [Fact]
        public void CountryResourcesPreferCountryThenCountryAndLanguageThenLanguage()
        {
            // With no Config.xml the resource is empty. PrivacyUrl fills ca/fr into the
            // OnlinePrivacyPolicyUri default.
            Assert.Equal("", Utils.GetCountryResource("Support"));
            Assert.Equal("http://www.hp.com/country/ca/fr/privacy.html", Utils.PrivacyUrl);

            File.WriteAllText(Path.Combine(Folder("Assets"), "Config.xml"),
                "<Config>\n"
                + "  <Element name=\"Support\" country=\"BE,FR\" language=\"fr\">support-fr</Element>\n"
                + "  <Element name=\"Support\" country=\"US,CA\" language=\"en,fr\">support-ca-fr</Element>\n"
                + "  <Element name=\"Phone\" country=\"CA\" language=\"fr\">phone-ca-fr</Element>\n"
                + "  <Element name=\"Phone\" country=\"CA\" language=\"\">phone-ca</Element>\n"
                + "  <Element name=\"Hours\" country=\"DE\" language=\"fr\">hours-fr</Element>\n"
                + "</Config>\n");
            // For country CA and language fr, Phone has a CA-with-fr entry and a CA-only entry,
            // and the CA-only one wins. Support has no country-only entry, so the CA entry listing
            // fr beats the language-only BE,FR entry. Hours matches by language alone.
            Assert.Equal("phone-ca", Utils.GetCountryResource("Phone"));
            Assert.Equal("support-ca-fr", Utils.GetCountryResource("Support"));
            Assert.Equal("hours-fr", Utils.GetCountryResource("Hours"));
            // An unknown name gives an empty string.
            Assert.Equal("", Utils.GetCountryResource("Missing"));
            // Without a PolicyUrl entry the privacy link keeps its built form.
            Assert.Equal("http://www.hp.com/country/ca/fr/privacy.html", Utils.PrivacyUrl);

            File.WriteAllText(Path.Combine(app, "Assets", "Config.xml"),
                "<Config><Element name=\"PolicyUrl\" country=\"CA\" language=\"\">http://privacy.example/ca</Element></Config>");
            // A country-only PolicyUrl entry replaces the built link.
            Assert.Equal("http://privacy.example/ca", Utils.PrivacyUrl);
        }

        [Fact]
        public void AttributesAreRemappedForTheServer()
        {
            // With no ReMapping.xml the result is empty.
            Assert.Equal("", Utils.ReMapAttributeToSendToServer("platform", "HPD"));
            File.WriteAllText(Path.Combine(Folder("Assets"), "ReMapping.xml"),
                "<ReMapping>\n"
                + "  <Property name=\"platform\" OriginalValue=\"HPD\" NewValue=\"Desktop\" />\n"
                + "  <Property name=\"brand\" OriginalValue=\"HPD\" NewValue=\"Wrong\" />\n"
                + "</ReMapping>\n");
            // The original value matches regardless of case (hpd against HPD), and only the entry
            // named platform applies.
            Assert.Equal("Desktop", Utils.ReMapAttributeToSendToServer("platform", "hpd"));
            // A value with no entry gives an empty string, not the value itself.
            Assert.Equal("", Utils.ReMapAttributeToSendToServer("platform", "MCD"));
        }

        private void WriteContent()
        {
            // The root element is the content file's own name without .xml. The file lies under a
            // folder named for the test assembly, in its fr subfolder.
            string root = "TotalCareSetup.TotalCareSetup.Common.Utility.Tests.Content";
            File.WriteAllText(Path.Combine(Folder("TotalCareSetup.Common.Utility.Tests", "fr"), root + ".xml"),
                "<" + root + ">\n"
                + "  <Element id=\"Title\">Bienvenue</Element>\n"
                + "  <Element id=\"Greeting\">Bonjour {0}</Element>\n"
                + "  <Element id=\"Discount\">50% {off}</Element>\n"
                + "  <Element id=\"eBrand.Presario\">Presario FR</Element>\n"
                + "</" + root + ">\n");
        }

        [Fact]
        public void PillarContentFormatsTheCallingAssemblysContent()
        {
            WriteContent();
            PillarContent content = new PillarContent(typeof(ContentTests));
            // The content file is found from the calling type's assembly name and the fr fallback.
            // PillarRoot is the library folder with a trailing separator.
            Assert.Equal(app + "\\TotalCareSetup.Common.Utility.Tests\\fr\\TotalCareSetup.TotalCareSetup.Common.Utility.Tests.Content.xml", content.PillarContentXmlPath);
            Assert.Equal(app + Path.DirectorySeparatorChar, content.PillarRoot);
            Assert.Equal("Bienvenue", content.GetNodeValue("Title"));
            // The id looked up is the enum's name, a dot and the value's name: eBrand.Presario.
            Assert.Equal("Presario FR", content.EnumFormatter("eBrand", Utils.eBrand.Presario));
            Assert.Equal("Bonjour Jane", content.StringFormatter("Greeting", "Jane"));
            // A text that string formatting would reject comes back unchanged instead of throwing.
            Assert.Equal("50% {off}", content.StringFormatter("Discount", 5));
            Assert.Equal("Bienvenue", content.ContentFormatter("Title"));
            // An id with no element comes back as the id itself.
            Assert.Equal("Missing", content.ContentFormatter("Missing"));

            // Current resolves to this test assembly's content. The object stored with
            // SetPillarContentObject is returned both with no argument and under the assembly's
            // file name.
            PillarContent current = PillarContent.Current;
            Assert.Equal(content.PillarContentXmlPath, current.PillarContentXmlPath);
            Utilities.SetPillarContentObject(current);
            Assert.Same(current, Utilities.GetPillarContentObject());
            Assert.Same(current, Utilities.GetPillarContentObject("TotalCareSetup.Common.Utility.Tests.dll"));

            // The Utils assembly has no content file, so the id itself comes back.
            Assert.Equal("Title", new PillarContent(typeof(Utils)).GetNodeValue("Title"));
        }
    }
}
