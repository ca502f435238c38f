namespace progSuporteTorvaDex.Service
{
    /// <summary>
    /// CRC-16/CCITT-FALSE (polinomio 0x1021, inicial 0xFFFF, sem reflexao) exigido no campo 63 do
    /// BR Code do PIX.
    /// </summary>
    class Calculadora_CRC16
    {
        /// <summary>
        /// Retorna o CRC do payload em quatro digitos hexadecimais.
        /// </summary>
        public string Calcular(string payload)
        {
            int crc = 0xFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(payload))
            {
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return crc.ToString("X4");
        }
    }
}
