using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Client 전체에서 사용되는 파일, 폴더 명칭 정의
    /// </summary>
    public static class FilePathName
    {
        /// <summary>
        /// Rcv Data를 백업하는 폴더, 특수폴더중에 "내문서"
        /// </summary>
        public const string recordDirectory = @"\S-NET pro\RecordData";

        /// <summary>
        /// Rcv Data 자동 검사 결과지를 저장하는 폴더, 특수폴더중에 "내문서"
        /// </summary>
        public const string reportDirectory = @"\S-NET pro\Report";

        /// <summary>
        /// 환경설정 및 국가설정을 백업하는 폴더, 특수폴더중에 "내문서"
        /// </summary>
        public const string settingDirectory = @"\S-NET pro\Setting";

        /// <summary>
        /// Client 동작에 필요한 Rule 파일등을 저장하고 있는 폴더위치, 현재 실행중인 폴더가 시작
        /// </summary>
        public const string localDataDirectory = @".\LocalData";

        /// <summary>
        /// 프로젝트(.dvp)파일을 기본위치를 알려주는 폴더, 특수폴더중에 "내문서"에서 Depth 없음
        /// </summary>
        public const string projectDirectory = @"\Projects";

        /// <summary>
        /// 도움말 파일을 저장하는 폴더
        /// </summary>
        public const string helpDocDirectory = "\\HelpDoc";

        /// <summary>
        /// 오류코드 도움말 파일, 영문
        /// </summary>
        public const string errorCodeHelpFileEN = "ErrorInfo_en.chm";

        /// <summary>
        /// 오류코드 도움말 파일, 한글
        /// </summary>
        public const string errorCodeHelpFileKO = "ErrorInfo_kr.chm";

        /// <summary>
        /// Valid Range 도움말 파일, 영문
        /// </summary>
        public const string validValueHelpFileEN = "Vaild_Range_en.chm";

        /// <summary>
        /// Valid Range 도움말 파일, 한글
        /// </summary>
        public const string validValueHelpFileKO = "Vaild_Range_kr.chm";

        /// <summary>
        /// 사용자 설명서 도움말 파일, 영문
        /// </summary>
        public const string manualHelpFileEN = "S-NET pro User Manual_en.chm";

        /// <summary>
        /// 사용자 설명서 도움말 파일, 한글
        /// </summary>
        public const string manualHelpFileKO = "S-NET pro User Manual_kr.chm";
    }
}
