namespace IVServerFormat
{
    /// <summary>
    /// Zero means success; the negative codes and NETWORK_RESTART sit apart from the five-digit
    /// server codes.
    /// </summary>
    public enum eErrorCode
    {
        NONE = 0,
        NULL_OR_EMPTY = -1,
        UNKNOWN = -99,
        DISPOSED = -98,
        PARSE_ERROR = -100,
        DATA_ERROR = -101,
        INVALID_USER = -189,
        NETWORK_RESTART = 199,

        /// <summary>
        /// Five-digit codes group by their first three digits: 400xx request checks, 401xx token,
        /// 403xx refused access, 404xx missing data, 500xx internal.
        /// </summary>
        BAD_REQUEST_VALIDATION = 40000,

        // 재화 부족.
        NOT_ENOUGH_CURRENCY = 40010,
        FAILED_PURCHASE = 40011,

        // 유저 일치 오류.
        NOT_MATCHED_USERDATA = 40020,

        // 퀘스트 일치 오류.
        NOT_MATCHED_QUEST = 40021,

        // 스테이지 불일치.
        NOT_MATCHED_STAGE = 40022,

        // 존재하는 닉네임.
        DUPLICATED_NAME = 40024,

        // 사용할 수 없는 닉네임.
        FORBIDDEN_NAME = 40025,

        // 잠금된 사양.
        NOT_MATCHED_SPEC = 40030,

        // 던전 입장에 필요한 갯수가 부족합니다.
        NOT_ENOUGH_DG_JOIN = 40090,

        // 던전 오픈한 난이도가 일치하지 않음.
        NOT_MATCHED_DG_DIFF = 40091,

        // 엑세스 토큰 오류.
        UNAUTHORIZED_ACCESS_TOKEN = 40101,

        // 지원하지 않는 OS 플랫폼입니다.
        FORBIDDEN_OS = 40301,

        // 잘못된 버전 포멧입니다.
        FORBIDDEN_GAME_VERSION_FORMAT = 40311,

        // 버전이 맞지 않음.
        FORBIDDEN_GAME_VERSION = 40312,

        // 현재 서버가 점검중입니다.
        FORBIDDEN_GAME_MAINTENANCE = 40313,

        // 이용이 정지된 계정입니다.
        FORBIDDEN_BAN_USER = 40331,

        FORBIDDEN_ACCESS_TOKEN = 40332,

        MULTI_CONNECTION = 40333,

        FORBIDDEN_NOT_ALLOWED = 40399,

        // 데이터가 없음.
        EMPTY_DATA = 40401,

        NOT_OPEN_PVP = 40481,
        
        /// <summary>
        /// These two use small positive values outside the five-digit blocks.
        /// </summary>
        UNABLE_REWARD=102,
        COUPON_INVALID=103,

        // 롤백 처리 완료.
        DB_ROLLBACK = 50001,

        // 계정명이 중복됨.
        DUPLICATED_NAME_UPDATE = 50001,

        // 기본 내부 오류.
        DEFAULT_INTERNAL_ERROR = 50099,
    }
}
