-- The marketplace tables and columns that the workspace counter migration uses.
CREATE TABLE procedure_request (id bigint PRIMARY KEY);

CREATE TABLE opportunity_dossier (
    id bigint PRIMARY KEY,
    unique_identifier uuid NOT NULL UNIQUE,
    is_system boolean NOT NULL,
    has_interest boolean NOT NULL
);

CREATE TABLE procedure_reply (
    procedure_request_id bigint NOT NULL REFERENCES procedure_request,
    opportunity_unique_identifier uuid REFERENCES opportunity_dossier (unique_identifier),
    base_state text NOT NULL
);

CREATE TABLE request_counter (
    procedure_request_counters_id bigint NOT NULL REFERENCES procedure_request,
    counter_type text NOT NULL,
    counter_value bigint NOT NULL
);

CREATE TABLE opportunity_dossier_counter (
    opportunity_dossier_counters_id bigint NOT NULL REFERENCES opportunity_dossier,
    counter_type text NOT NULL,
    counter_value bigint NOT NULL
);
