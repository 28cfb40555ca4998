using Elvetia.Selrivo;
using Xunit;

namespace Elvetia.Tests
{
    [Collection("Host")]
    public class SmokeTests
    {
        [Fact]
        public void WindowOpens()
        {
            frmFlussi form = null;
            string said = HostFixture.Dialogs("OK", () => form = new frmFlussi(HostFixture.Login()));
            Assert.Equal("Gestione Flussi Informativi", form.Text);
            form.Dispose();
        }
    }
}
