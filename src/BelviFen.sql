-- BelviFen attendance database, SQLite
CREATE TABLE hr_company (
    id INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE hr_department (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    dept_code INTEGER,
    dept_name TEXT,
    dept_parentcode INTEGER,
    dept_operationmode INTEGER,
    defaultDepartment INTEGER,
    company_id INTEGER
);

CREATE TABLE hr_employee (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    emp_operationmode INTEGER,
    emp_firstname TEXT,
    emp_lastname TEXT,
    emp_pin TEXT,
    emp_cardNumber TEXT,
    emp_hiredate DATETIME,
    department_id INTEGER,
    emp_gender INTEGER,
    emp_email TEXT,
    emp_title TEXT,
    emp_birthday DATETIME,
    emp_phone TEXT,
    emp_address TEXT,
    emp_firedate DATETIME,
    emp_country TEXT,
    emp_city TEXT,
    emp_privilege TEXT,
    emp_photo BLOB,
    emp_emergencyphone1 TEXT,
    emp_emergencyphone2 TEXT,
    emp_emergencyname TEXT,
    emp_emergencyaddress TEXT,
    emp_state TEXT,
    emp_postal TEXT,
    emp_fax TEXT
);

CREATE TABLE att_punches (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    employee_id INTEGER,
    punch_time DATETIME,
    workstate INTEGER,
    punch_type TEXT,
    workcode INTEGER
);

CREATE TABLE att_day_details (id INTEGER PRIMARY KEY AUTOINCREMENT, employee_id INTEGER);
CREATE TABLE att_day_summary (id INTEGER PRIMARY KEY AUTOINCREMENT, employee_id INTEGER);
CREATE TABLE att_exceptionassign (id INTEGER PRIMARY KEY AUTOINCREMENT, employee_id INTEGER);
CREATE TABLE att_employee_shift (id INTEGER PRIMARY KEY AUTOINCREMENT, employee_id INTEGER);
CREATE TABLE att_employee_temp_shift (id INTEGER PRIMARY KEY AUTOINCREMENT, employee_id INTEGER);

-- the default company and the default department
INSERT INTO hr_company (id) VALUES (1);
INSERT INTO hr_department (id, dept_code, dept_name, dept_parentcode, dept_operationmode, defaultDepartment, company_id)
VALUES (1, 1, 'Company', 0, 0, 1, 1);
