/*
 * Builds a PcDrug from its full class name through InstanceFactory and fills it from XML
 * attributes through InstanceAnalyze, checking string, int, long and double conversions and the
 * skipping of unknown or unconvertible attributes. The second test checks how the factory caches
 * instances and what it reports for a missing class or assembly file.
 */
using System;
using System.Xml.Linq;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Reflex;
using Xunit;

namespace Tests
{
    public class ReflexTests
    {
        const string Drug = "SyreTia.DataDefine.Entity.Drug.PcDrug";

        [Fact]
        public void ObjectIsCreatedByClassNameAndFilledFromXmlAttributes()
        {
            var drug = InstanceFactory.Instance.CreateInstance(Drug, null, "JalriNix", true) as PcDrug;
            Assert.NotNull(drug);
            InstanceAnalyze.Instance.SetXmlInstance(
                XElement.Parse("<drug DrugName='Aspirin' otc='1' storeSellId='42' Count='2.5' noSuchProperty='x'/>"), drug);
            Assert.Equal("Aspirin", drug.DrugName);
            Assert.Equal(1, drug.otc);
            // The attribute storeSellId ends up in OnSellId, so attribute names need not match
            // property names.
            Assert.Equal(42L, drug.OnSellId);
            Assert.Equal(2.5, drug.Count);
            // A value that does not convert is skipped, the rest still set.
            InstanceAnalyze.Instance.SetXmlInstance(XElement.Parse("<drug otc='yes' spec='10mg'/>"), drug);
            Assert.Equal(1, drug.otc);
            Assert.Equal("10mg", drug.spec);
            // A value of the property's own type that does not convert, such as the consult request's department ids.
            var req = new DradaRio.Business.ConsultJsonReq<string>();
            // SetInstance returns true once the property is set; the value here is already a
            // List<string>.
            Assert.True(InstanceAnalyze.Instance.SetInstance(req, "dpmtIds", new System.Collections.Generic.List<string> { "7" }));
            Assert.Equal(new[] { "7" }, req.dpmtIds);
        }

        [Fact]
        public void FactoryCachesFirstInstanceAndReportsMissingClassOrFile()
        {
            var first = InstanceFactory.Instance.CreateInstance(Drug, null, "JalriNix", true);
            // Without the final true, CreateInstance returns the cached object that GetInstance
            // also returns.
            Assert.Same(InstanceFactory.Instance.GetInstance(Drug), InstanceFactory.Instance.CreateInstance(Drug, null, "JalriNix"));
            // Passing true builds a new object even when one is already cached.
            Assert.NotSame(first, InstanceFactory.Instance.CreateInstance(Drug, null, "JalriNix", true));
            Assert.Null(InstanceFactory.Instance.CreateInstance("SyreTia.NoSuchClass", null, "JalriNix", true));
            // Assert.Throws needs exactly Exception, not a subclass, so a missing assembly file
            // must throw that base type, while a missing class only returns null.
            Assert.Throws<Exception>(() => InstanceFactory.Instance.CreateInstance(Drug, "NoSuch.dll", true));
        }
    }
}
