/*
 * Checks the start-up replies: no arguments give a single box saying so, and -h gives a single box
 * holding the usage line of positional parameters.
 */
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    [Collection("program")]
    public class StartTests
    {
        [Fact]
        public void NoArgumentsSaysSo()
        {
            var boxes = Ui.Run(new string[0]);
            Assert.Equal(new[] { "Nenhum parâmetro informado!\nPrograma finalizado..." }, boxes);
        }

        [Fact]
        public void HelpShowsTheUsage()
        {
            var boxes = Ui.Run(new[] { "-h" });
            Assert.Single(boxes);
            Assert.Contains("SERVIDOR BANCO USUARIO SENHA TRUSTED BDCONTAS BDREQUERIM PORTA OPERADOR ACAO", boxes[0]);
        }
    }
}
