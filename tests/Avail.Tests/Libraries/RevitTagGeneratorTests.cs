using System;
using System.IO;
using System.Text;
using System.Xml;
using OpenMcdf;
using RevitTagGenerator;
using RevitTagGenerator.Enums;
using RevitTagGenerator.Helpers;
using Xunit;

namespace Avail.Tests.Libraries
{
    public class RevitTagGeneratorTests
    {
        [Fact]
        public void HvacPowerDensityHasItsOwnParameterType()
        {
            Assert.True(UnitType.UT_HVAC_Power_Density.TryGetParameterType(out var parameterType));
            Assert.Equal(ParameterType.HVACPowerDensity, parameterType);
        }

        [Fact]
        public void PartAtomMetadataIsReadFromTheCompoundFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rfa");
            var atom = $"<entry xmlns=\"{Constants.ATOM_NAMESPACE}\" xmlns:A=\"{Constants.PART_ATOM_SCHEMA}\">" +
                       "<title>Door</title><category><term>Doors</term><scheme>adsk:revit:grouping</scheme></category></entry>";
            using (var root = RootStorage.Create(path))
            using (var stream = root.CreateStream(Constants.PART_ATOM_STREAM))
            {
                var bytes = Encoding.UTF8.GetBytes(atom);
                stream.Write(bytes, 0, bytes.Length);
            }

            try
            {
                var document = OLEReader.GetXMLDocument(path, Constants.PART_ATOM_STREAM);
                var ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("a", Constants.ATOM_NAMESPACE);
                Assert.Equal("Door", document.SelectSingleNode("/a:entry/a:title", ns).InnerText);
                Assert.Equal("Doors", document.SelectSingleNode("/a:entry/a:category/a:term", ns).InnerText);
                // A stream the file lacks is reported, not returned empty.
                Assert.Throws<InvalidDataException>(() => OLEReader.GetBytes(path, "BasicFileInfo"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
