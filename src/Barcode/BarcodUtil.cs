/*
 * Builds numeric barcode strings from zero-padded national, company and item codes, then appends
 * check digits from CalcCheckDigit. GenBarcode calls it once for EAN-13 and twice for the
 * Interleaved 2 of 5 form.
 */
namespace QUABETO.ComLib.Barcode
{
    public class BarcodUtil
    {
        /// <summary>
        /// 체크디짓을 계산한다.
        /// </summary>
        public static int CalcCheckDigit(string barcodeVal)
        {
            // Shorter input yields 0, the same value as a genuine zero check digit.
            if(string.IsNullOrEmpty(barcodeVal) || barcodeVal.Length<12)
            {
                return 0 ;
            }

            if(barcodeVal.Length > 13)
                barcodeVal = barcodeVal.Substring(0 , 13);

            int iTemp = 0;
            int iTemp1 = 0;

            // The rightmost digit and every second digit to its left get weight 3. For
            // 400638133393 these sum to 23, and times 3 that is 69. A non-digit character makes
            // int.Parse throw.
            for(int i=barcodeVal.Length - 1; i>-1; i-=2)
            {
                iTemp += int.Parse( barcodeVal[i].ToString()) ;
            }

            iTemp *= 3 ;       
            for(int i = barcodeVal.Length -2 ; i>-1 ; i-=2)
            {
                iTemp1 += int.Parse(barcodeVal[i].ToString()) ;
            }
            
            int total =  iTemp + iTemp1  ;
            // The other digits add 20, for a total of 89. Its last digit 9 gives the check digit
            // 10 - 9 = 1.
            int res = int.Parse(total.ToString()[total.ToString().Length - 1].ToString()) ;

            if(res ==0)
                return 0 ;

            res = 10 - res  ; // 체크디짓 산출

            return  res  ; 
        }

        
        /// <summary>
        /// 바코드를 만든다.
        /// </summary>
        public static string GenBarcode(string nationalCode, string companyCode, string itemCode , string extVal , TYPE type)
        {
            switch (type)
            {
                case TYPE.EAN13  :
                    string tmpBarcode = nationalCode.PadLeft(3 , '0') + companyCode.PadLeft(5 , '0') + itemCode.PadLeft(4 , '0') ; //12 자리
                    return tmpBarcode + CalcCheckDigit(tmpBarcode ) ;

                case TYPE.Interleaved2of5:
                    string tmpBarcodeEx = nationalCode.PadLeft(3 , '0') + companyCode.PadLeft(5 , '0') + itemCode.PadLeft(4 , '0') ; //12 자리
                    string tmpBarcodeEx1 = tmpBarcodeEx + CalcCheckDigit(tmpBarcodeEx) ;
                    // Thirteen digits, a second check digit taken over them, and extVal
                    // left-padded to five give 19 characters when no code is longer than its pad
                    // width.
                    return tmpBarcodeEx1 + CalcCheckDigit(tmpBarcodeEx1) + extVal.PadLeft(5, '0') ;

                // EAN8 falls through to default and yields an empty string.
                case TYPE.EAN8:
                 
                default:
                    return "";
            }
            
        }
        
   
    }


}
