/*
 * Checks the article and scale lookups against the rows of the sample database built by
 * SampleDatabase.Ensure. The first test uses ids and codes that exist and the second uses ones
 * that do not. The lookups are static calls, so both tests read the same shared database, and the
 * constructor stops every test early if building that database logged errors.
 */
using BelreRo.Articles;
using BelreRo.Scales;
using Xunit;

namespace BelreRo.Tests
{
    public class ArticleTests
    {
        public ArticleTests()
        {
            // Ensure builds the database only on its first call and returns the same DatabaseFix
            // afterwards, so this check sees the errors from that one build.
            DatabaseFix sample = SampleDatabase.Ensure();
            // ErrorList is passed as the assertion message, so a failed build shows the logged SQL
            // errors.
            Assert.False(sample.HasErrors, sample.ErrorList);
        }

        [Fact]
        public void ArticleLookUpsGiveTheSampleValues()
        {
            // GetName accepts either an id or a code: id 1 and code "CU002" each resolve to a
            // name.
            Assert.Equal("Maka pszenna", Article.GetName(1));
            Assert.Equal("Cukier", Article.GetName("CU002"));
            Assert.Equal("CU002", Article.GetCode(2));
            Assert.Equal("MK001", Article.GetSkod(1));
            Assert.Equal(2L, Article.GetId("CU002"));
            Assert.Equal("kg", Article.GetJm(1));
            Assert.Equal(1.02, Article.GetPg(1));
            Assert.Equal(0.98, Article.GetPd(1));
            Assert.Equal(0.5, Article.GetNominal(2));
            Assert.True(Article.ExistCode("MK001"));
            Assert.True(Article.ExistName("Cukier"));
            Assert.Equal("ZL/1/2026", Article.GetZlecenieName(1));
            Assert.Equal("CU002", Article.GetIdTowarBazowyFromZlecenie(1));
            Assert.Equal("Waga 1", scalesBase.GetName(1));
        }

        [Fact]
        public void MissingRowsGiveEachMethodsAnswer()
        {
            // Missing rows give a fixed answer instead of an exception. Text lookups give "NO
            // ARTICLE", GetId gives 0, GetJm gives an empty string, the numeric lookups give -1,
            // the Exist checks give false and a scale gives "NO SCALE".
            Assert.Equal("NO ARTICLE", Article.GetName(99));
            // The unknown name contains an apostrophe and must still give the missing-row answer.
            Assert.Equal("NO ARTICLE", Article.GetName("O'Brien"));
            Assert.Equal("NO ARTICLE", Article.GetCode(99));
            Assert.Equal("NO ARTICLE", Article.GetSkod(99));
            Assert.Equal(0L, Article.GetId("none"));
            Assert.Equal("", Article.GetJm(99));
            Assert.Equal(-1, Article.GetPg(99));
            Assert.Equal(-1, Article.GetPd(99));
            Assert.Equal(-1, Article.GetNominal(99));
            Assert.False(Article.ExistCode("none"));
            Assert.False(Article.ExistName("none"));
            Assert.Equal("NO ARTICLE", Article.GetZlecenieName(99));
            Assert.Equal("NO ARTICLE", Article.GetIdTowarBazowyFromZlecenie(99));
            Assert.Equal("NO SCALE", scalesBase.GetName(99));
        }
    }
}
