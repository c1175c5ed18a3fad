using PriteTec.Pages;
using Xunit;

namespace PriteTec.AppUnitTests
{
    [Collection("App")]
    public class AppTests
    {
        private readonly AppFixture _fixture;

        public AppTests(AppFixture fixture) => _fixture = fixture;

        [Fact]
        public void Offline_with_a_stored_account_the_sign_in_opens_the_main_page()
        {
            Assert.IsType<MasterDetail>(_fixture.App.MainPage);
        }
    }
}
