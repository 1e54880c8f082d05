namespace RenroTo.Models
{
   /// <summary>
   /// Localization of a product belonging to a set of keys
   /// | Language |  LanguageCode  | CountryCode | Country
   /// |   enUkn  | en_ukn | ukn | ukn
   /// |   enUS   | en_US | us | United States
   /// |   enCA   | en_CA | ca | Canada
   /// |   enMX   | en_MX | mx | Mexico
   /// |   frCA   | fr_CA | ca | Canada
   /// |   esMX   | es_MX | mx | Mexico
   /// |   jaJP   | ja_JP | jp | Japan
   /// |   koKR   | ko_KR | kr | Korea
   /// |   bgBG   | bg_BG | Bulgaria | Bulgaria
   /// |   czCZ   | cs_CZ | Czech Republic | Czech Republic
   /// |   daDK   | da_DK | Denmark | Denmark
   /// |   deDE   | de_DE | Germany | Germany
   /// |   deCH   | de_CH | Switzerland | Switzerland
   /// |   deAT   | de_AT | Austria | Austria
   /// |   elGR   | el_GR | Greece | Greece
   /// |   esSP   | es_SP | Spain | Spain
   /// |   etEE   | et_EE | Estonia | Estonia
   /// |   fiFI   | fi_FI | Finland | Finland
   /// |   frFR   | fr_FR | France | France
   /// |   frBE   | fr_BE | Belgium | Belgium
   /// |   frCH   | fr_CH | Switzerland | Switzerland
   /// |   hrHR   | hr_HR | Croatia | Croatia
   /// |   hiIN   | hi_IN | India | India
   /// |   huHU   | hu_HU | Hungary | Hungary
   /// |   ltLT   | lt_LT | Lithuania | Lithuania
   /// |   itIT   | it_IT | Italy | Italy
   /// |   jaJP   | ja_JP | Japan | Japan
   /// |   lvLV   | lv_LV | Latvia | Latvia
   /// |   nlNL   | nl_NL | Netherlands | Netherlands
   /// |   nbNO   | nb_NO | Norway | Norway
   /// |   plPL   | pl_PL | Poland | Poland
   /// |   ptPT   | pt_PT | Portugal | Portugal
   /// |   ptBR   | pt_BR | Brazil | Brazil
   /// |   roRO   | ro_RO | Romania | Romania
   /// |   ruRU   | ru_RU | Russia | Russia
   /// |   skSK   | sk_SK | Slovakia | Slovakia
   /// |   slSI   | sl_SL | Slovenia | Slovenia
   /// |   svSE   | sv_SE | Sweden | Sweden
   /// |   trTR   | tr_TR | Turkey | Turkey
   /// |   ukUA   | uk_UA | Ukraina | Ukraina
   /// |   zhCN   | zh_CN | China | China
   /// |   zhTW   | zh_TW | Taiwan | Taiwan
   /// |   thTH   | th_TH | Thailand | Thailand
   /// </summary>
   public class Localization
   {
      /// <summary>
      /// A locale-specific language (language_specific_appendix in specification)
      /// </summary>
      public string Language { get; set; }

      /// <summary>
      /// Language code (2 or 4 character ISO language code - used for filtering)
      /// </summary>
      public string LanguageCode { get; set; }

      /// <summary>
      /// A name of the country translated to English
      /// </summary>
      public string Country { get; set; }

      /// <summary>
      /// A code of the country according to ISO
      /// </summary>
      public string CountryCode { get; set; }

      /// <summary>
      /// A reference of language attribute
      /// </summary>
      public short LanguageAttributeId { get; set; }

      /// <summary>
      /// A reference of description attribute
      /// </summary>
      public short DescriptionAttributeId { get; set; }

      /// <summary>
      /// A reference of the website link
      /// </summary>
      public short WebLinkAttributeId { get; set; }

      /// <summary>
      /// A reference of the product's code
      /// </summary>
      public short ProductCodeAttributeId { get; set; }

      /// <summary>
      /// Constructor
      /// </summary>
      public Localization(string language, string languageCode, string country, string countryCode,
         short languageAttributeId, short descriptionAttributeId, short webLinkAttributeId, short productCodeAttributeId)
      {
         // Every value is stored as given, with no check against the table above, so null codes or
         // names and zero attribute references are accepted here.
         Language = language;
         LanguageCode = languageCode;
         Country = country;
         CountryCode = countryCode;
         // The four attribute references are independent; nothing here requires them to differ or
         // to point at existing attributes.
         LanguageAttributeId = languageAttributeId;
         DescriptionAttributeId = descriptionAttributeId;
         WebLinkAttributeId = webLinkAttributeId;
         ProductCodeAttributeId = productCodeAttributeId;
      }
   }
}
