/*
 * One translated parameter of a LanguageTextUnit: a language key and its case.
 */
namespace PELVIREX {
    [System.Serializable]
    public class LanguageTextUnitParam {
        public string key;
        public Lang.CaseType caseType;

        public LanguageTextUnitParam(string key, Lang.CaseType caseType) {
            this.key = key;
            this.caseType = caseType;
        }
    }
}
